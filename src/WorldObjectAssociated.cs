/*
 * Ties a scene GameObject to its WorldObject. SetWorldObject stores the link and, on the network
 * server only, passes it on to the energy, grower and destruct-if-full components on the same
 * GameObject. GetWorldObject fills the link lazily for objects placed in the scene. It looks the
 * record up by the scene's unique id, creates one at the current transform if none exists, and
 * binds this GameObject. RefreshPanelsId and the delayed position save write into the linked
 * WorldObject, so the link must be set before either is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectAssociated : MonoBehaviour
    {
        /// <summary>
        /// Serialized copy of the id for the inspector. Only SetForInspector updates it.
        /// </summary>
        [SerializeField] private int worldObjectId;
        private WorldObject worldObjectAssociated;

        // just to set some values in the inspector
        private void SetForInspector ()
        {
            if (worldObjectAssociated == null)
            {
                worldObjectId = 0;
                return;
            }

            worldObjectId = worldObjectAssociated.GetId();
        }
        
        public void SetWorldObject(WorldObject _worldObject)
        {
            worldObjectAssociated = _worldObject;
            // Without a NetworkManager, or on a client, only the reference is kept and no
            // components are wired.
            if (Unity.Netcode.NetworkManager.Singleton == null || !Unity.Netcode.NetworkManager.Singleton.IsServer)
            {
                return;
            }
            if (GetComponent<RequireEnergy>() != null)
            {
                GetComponent<RequireEnergy>().SetWorldObjectForEnergy(worldObjectAssociated);
            }

            if (GetComponent<MachineOutsideGrower>() != null)
            {
                GetComponent<MachineOutsideGrower>().SetWorldObjectForGrower(worldObjectAssociated);
            }

            if (GetComponent<MachineDestructInventoryIfFull>() != null)
            {
                GetComponent<MachineDestructInventoryIfFull>().SetWorldObjectForDestructIfFull(worldObjectAssociated);
            }
        }

        public WorldObject GetWorldObject()
        {
            // Resolves only while no link is set and the handler exists. Otherwise it returns the
            // current link, which may still be null.
            if (worldObjectAssociated == null && WorldObjectsHandler.Instance != null)
            {
                var worldObjectFromScene = GetComponent<WorldObjectFromScene>();
                if (worldObjectFromScene != null)
                {
                    WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectFromScene.GetUniqueId());
                    if (worldObject == null)
                    {
                        worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(worldObjectFromScene.GetGroupData().id), worldObjectFromScene.GetUniqueId(), gameObject, false);
                        // The new record starts at a zero position, which would count as unplaced,
                        // so the current transform is copied in.
                        worldObject.SetPositionAndRotation(transform.position, transform.rotation);
                    }
                    else if (worldObject.GetGameObject() == null)
                    {
                        // A record with no GameObject adopts this one. A record already bound to
                        // another GameObject stays bound to it, yet is still stored here.
                        worldObject.SetGameObject(gameObject);
                    }
                    SetWorldObject(worldObject);
                }
            }
            return worldObjectAssociated;
        }

        public void RefreshPanelsId()
        {
            // Stores each child Panel's sub-panel type as an int, in GetComponentsInChildren
            // order. The energy component is then refreshed so it sees the changed panels.
            List<int> panelsId = new List<int>();
            var panels = GetComponentsInChildren<Panel>();
            foreach (Panel panel in panels)
            {
                int panelTypeInt = (int)panel.GetSubPanelType();
                panelsId.Add(panelTypeInt);
            }
            worldObjectAssociated.SetPanelsId(panelsId);
            var energyManager = GetComponent<RequireEnergy>();
            if (energyManager != null)
            {
                energyManager.RefreshComponentsLists();
                energyManager.CheckEnergyStatus();
            }
        }

        public void AutoSavePositionAfterDelay(float _delay)
        {
            // The transform is read when the delay ends, not when this is called.
            Invoke(nameof(AutoSavePosition), _delay);
        }

        private void AutoSavePosition()
        {
            worldObjectAssociated.SetPositionAndRotation(transform.position, transform.rotation);
        }
    }
}
