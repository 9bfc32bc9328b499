/*
 * Runs a DNA extractor window on top of the container window: items in the right inventory that
 * carry a genetic trait are turned into trait objects, with a short animation. OnOpen fills a
 * group list with three fixed species groups first, then the source groups of every other
 * available trait. OnClickExtractTraits removes each eligible item, creates its trait in the same
 * inventory and queues group and trait for the animation. The animation then shows one pair per
 * second until the queues are empty. Clicking a group in the list creates its trait directly, but
 * only when free craft is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    /// <summary>
    /// Class responsible for handling a DNA extractor window.
    /// </summary>
    public class UiWindowDNAExtractor : UiWindowContainer
    {
        #region Fields / Properties

        /// <summary>
        /// Reference to a group list grid displayer.
        /// </summary>
        public GroupList groupList;

        /// <summary>
        /// These three groups are always placed first in the list and are left out of the
        /// trait-derived part.
        /// </summary>
        public GroupData groupDataSpecies1;
        public GroupData groupDataSpecies2;
        public GroupData groupDataSpecies3;
        public GameObject extractUiContainer;
        public GameObject animationContainer;
        public Image traitImage;

        #endregion

        #region Private Fields

        /// <summary>
        /// Parallel queues filled by the extraction callbacks: index 0 of each holds the group and
        /// trait shown next by the animation.
        /// </summary>
        List<Group> _groupsConverted = new List<Group>();
        List<GeneticTraitData> _traitsConverted = new List<GeneticTraitData>();

        #endregion

        #region Public Methods
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.DNAExtractor;
            return _uiIdentifier;
        }

        /// <summary>
        /// An event happening when the window is opened.
        /// </summary>
        public override void OnOpen()
        {
            // The list is cleared first because OnOpen rebuilds it on every opening.
            groupList.ClearGrid();

            Group group1 = GroupsHandler.GetGroupViaId(groupDataSpecies1.id);
            Group group2 = GroupsHandler.GetGroupViaId(groupDataSpecies2.id);
            Group group3 = GroupsHandler.GetGroupViaId(groupDataSpecies3.id);

            var groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches { showGeneticTraitForGroup = true, showCategoryIcon = false};

            var alltraits = GeneticTraitHandler.Instance.GetAllAvailableTraits();
            var groups = new List<Group>();
            foreach (var trait in alltraits)
            {
                var sourceGroup = trait.GetExtractedFromGroup();
                if (sourceGroup == null || sourceGroup == groupDataSpecies1 || sourceGroup == groupDataSpecies2 || sourceGroup == groupDataSpecies3)
                {
                    continue;
                }

                // A group is added once per trait extracted from it, so a group that yields
                // several traits appears several times.
                groups.Add(GroupsHandler.GetGroupViaId(trait.GetExtractedFromGroup().id));
            }

            // sorting by id, descending
            groups.Sort((x, y) => y.id.CompareTo(x.id));
            groups.Insert(0, group3);
            groups.Insert(0, group2);
            // Inserting at 0 in reverse order leaves them as group1, group2, group3 at the top.
            groups.Insert(0, group1);


            foreach (var group in groups)
            {
                // Add a new image to the grid layout group
                var imageObject = groupList.AddGroup(group, groupInfosDisplayerBlocksSwitches);

                // Add pointer down
                EventsHelpers.AddTriggerEvent(imageObject, EventTriggerType.PointerDown, OnGroupClicked, group);

                imageObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnGroupClickedViaGamepad, group);
            }

            // Starts each opening with the inventory visible and the animation hidden.
            ShowAnimation(false);

            base.OnOpen();
        }

        #endregion

        #region Extract Methods
        
        public void OnClickExtractTraits()
        {
            var worldObjects = _inventoryRight.GetInsideWorldObjects();

            // New lists replace the old ones on every click, so each extraction starts its own
            // queue.
            _groupsConverted = new List<Group>();
            _traitsConverted = new List<GeneticTraitData>();

            // Walking backwards means removing item i from the inventory does not shift the items
            // still to be visited at lower indexes.
            for (int i = worldObjects.Count - 1; i > -1; i--)
            {
                var worldObject = worldObjects[i];
                var groupItem = worldObject.GetGroup() as GroupItem;
                if (groupItem == null)
                {
                    continue;
                }

                var associatedGeneticTrait = GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(groupItem);
                if (associatedGeneticTrait == null)
                {
                    continue;
                }

                // The group and trait are queued, and the trait object created, only when the
                // removal reports success.
                InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventoryRight, true, success =>
                {
                    if (!success)
                    {
                        return;
                    }

                    _groupsConverted.Add(worldObject.GetGroup());
                    _traitsConverted.Add(associatedGeneticTrait);

                    GeneticTraitHandler.Instance.CreateNewTraitWorldObject(associatedGeneticTrait, _inventoryRight);
                });
            }

            // The animation starts only when something was queued; otherwise the window is left as
            // is.
            if (_groupsConverted.Count > 0)
            {
                DisplayAnimation();
            }
        }

        private void DisplayAnimation()
        {
            ShowAnimation(true);
            AnimationForOneGroup();
        }

        private void AnimationForOneGroup()
        {
            // Reads index 0 without a check, so it relies on DisplayAnimation only being called
            // with non-empty queues.
            var traitData = _traitsConverted[0];
            var group = _groupsConverted[0];

            traitImage.sprite = Managers.GetManager<VisualsResourcesHandler>().GetGeneticTraitSprite(traitData.GetGeneticTraitType());

            groupLoadingDisplayer.SetDisplayLoadingGroup(group, true, false);

            _traitsConverted.RemoveAt(0);
            _groupsConverted.RemoveAt(0);
            if (_groupsConverted.Count > 0)
            {
                // Shows one pair per second and ends one second after the last: three converted
                // items are shown at 0, 1 and 2 seconds and the animation ends at 3.
                Invoke(nameof(AnimationForOneGroup), 1f);
            }
            else
            {
                Invoke(nameof(EndAnimation), 1f);
            }
        }

        private void EndAnimation()
        {
            ShowAnimation(false);
        }

        private void ShowAnimation(bool show)
        {
            // hack, since we can't find the component ?
           
            if (show)
            {
                // The inventory is hidden by scaling it to zero, so its GameObject and displayer
                // stay active.
                containerInventoryContainer.GetComponent<RectTransform>().localScale = new Vector3(0f, 0f, 0f);
            }
            else
            {
                containerInventoryContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

                // also refresh, to be sure everything is ok
                var inventoryDisplayer = containerInventoryContainer.GetComponentInChildren<InventoryDisplayer>();
                if (inventoryDisplayer != null)
                {
                    // After the scale is restored, the displayer is refreshed so it shows the
                    // trait objects created during the animation.
                    inventoryDisplayer.RefreshContent();
                }
            }

            animationContainer.SetActive(show);
            extractUiContainer.SetActive(!show);
        }

        #endregion

        #region Events

        private void OnGroupClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            GenerateGroup(eventTriggerCallbackData.group);
        }

        private void OnGroupClickedViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            GenerateGroup(group);
        }

        private void GenerateGroup(Group group)
        {
            bool freeCraft = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();
            // Without free craft, clicking a group in the list does nothing.
            if (!freeCraft) return;

            GeneticTraitHandler.Instance.CreateNewTraitWorldObject(GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(group), _inventoryRight);
        }

        #endregion
    }
}
