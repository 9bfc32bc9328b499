using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// One wall or floor slot of a building; shows the model of its current sub type.
    /// </summary>
    public class Panel : MonoBehaviour
    {
        public DataConfig.BuildPanelType panelType;
        public DataConfig.BuildPanelSubType subPanelType;
        [Tooltip("One model per sub type, indexed by the sub type's value; null for none")]
        public List<GameObject> subPanelsModels;

        public DataConfig.BuildPanelType GetPanelType()
        {
            return panelType;
        }

        public DataConfig.BuildPanelSubType GetSubPanelType()
        {
            return subPanelType;
        }

        /// <summary>
        /// The constructible whose ghost puts this sub type in place; null for the building's own panel.
        /// </summary>
        public GroupConstructible GetPanelGroupConstructible()
        {
            foreach (GroupConstructible groupConstructible in GroupsHandler.GetGroupsConstructible())
            {
                GameObject prefab = groupConstructible.GetAssociatedGameObject();
                ConstraintSamePanel constraintSamePanel = prefab != null ? prefab.GetComponent<ConstraintSamePanel>() : null;
                if (constraintSamePanel != null && constraintSamePanel.panelType == panelType && constraintSamePanel.GetAssociatedSubPanelType() == subPanelType)
                {
                    return groupConstructible;
                }
            }
            return null;
        }

        public void ChangePanelLocally(DataConfig.BuildPanelSubType subType)
        {
            ShowModel(subType);
        }

        public void CancelLocalPanel()
        {
            ShowModel(subPanelType);
        }

        public void ChangePanel(DataConfig.BuildPanelSubType subType, bool refreshWorldObject, bool constructed)
        {
            subPanelType = subType;
            ShowModel(subType);
            if (refreshWorldObject)
            {
                GetComponentInParent<WorldObjectAssociated>().RefreshPanelsId();
            }
            if (constructed)
            {
                WorldObjectsHandler.Instance.PanelConstructed((int)subType);
            }
        }

        /// <summary>
        /// A panel of another building standing in the same place opens up, with this one; the ghost this building was
        /// placed from is no building.
        /// </summary>
        public void ChangePanelAndContigousPanel()
        {
            foreach (Panel panel in FindObjectsByType<Panel>(FindObjectsSortMode.None))
            {
                if (panel.transform.root != transform.root && panel.GetComponentInParent<ConstructibleGhost>() == null && panel.panelType == panelType && Vector3.Distance(panel.transform.position, transform.position) < 0.1f)
                {
                    panel.ChangePanel(DataConfig.BuildPanelSubType.WallNull, true, false);
                    ChangePanel(DataConfig.BuildPanelSubType.WallNull, true, false);
                }
            }
        }

        private void ShowModel(DataConfig.BuildPanelSubType subType)
        {
            for (int i = 0; i < subPanelsModels.Count; i++)
            {
                if (subPanelsModels[i] != null)
                {
                    subPanelsModels[i].SetActive(i == (int)subType);
                }
            }
        }
    }
}
