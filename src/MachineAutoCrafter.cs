/*
 * Periodically crafts the first linked group of this machine's world object from ingredients found
 * within range, putting the result into the machine's own inventory. Start staggers each
 * instance's start, then TryToCraft loops every craftEveryXSec seconds. While the machine is
 * powered and its inventory is not full, it scans the range through MachineGetInRange, whose
 * callback GetInRange fills static candidate lists. CraftIfPossible then matches those candidates
 * against the recipe, destroys the matched objects and adds the result. The candidate and recipe
 * lists are static, so all instances share them and each pass clears them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Unity.Netcode;
using static SpaceCraft.DataConfig;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    [RequireComponent(typeof(InventoryAssociated))]
    public class MachineAutoCrafter : ActionCrafter
    {
        /// <summary>
        /// Radius passed to MachineGetInRange when scanning for ingredients.
        /// </summary>
        public float range;
        /// <summary>
        /// Interval between craft attempts, and also the span GetLoaderStatus measures progress
        /// against.
        /// </summary>
        public float craftEveryXSec;
        private Inventory _autoCrafterInventory;
        // List of ingredients and WorldObjects in Range
        static private List<WorldObject> _worldObjectsInRange = new List<WorldObject>();
        // WorldObjectRecipe for crafting
        static private List<WorldObject> _worldObjectsRecipe = new List<WorldObject>();
        /// <summary>
        /// Read-only view over _worldObjectsRecipe that is handed to DestroyWorldObjects; it
        /// follows the list's contents, so refilling the list needs no new wrapper.
        /// </summary>
        static private ReadOnlyCollection<WorldObject> _worldObjectsRecipeRO;
        /// <summary>
        /// Working copy of the recipe's ingredients; each matched candidate removes one entry, so
        /// an empty list means the recipe is fully covered.
        /// </summary>
        static private List<Group> _recipeCopy = new List<Group>();

        /// <summary>
        /// Time of the last powered attempt, set whether or not anything was crafted.
        /// </summary>
        private float _timeHasCrafted;
        private bool _hasEnergy;
        /// <summary>
        /// Groups seen in range, kept for listing on server and clients alike, unlike
        /// _worldObjectsInRange, which only the server fills.
        /// </summary>
        static private List<Group> _groupsInRangeForListing = new List<Group>();
        /// <summary>
        /// Count of started instances, used only to stagger their first crafting attempt.
        /// </summary>
        static private float _instancedAutocrafters = 0;
        private MachineGetInRange _machineGetInRange;
        private Action<GameObject, Group> _getInRangeCallback;
        WorldObjectAssociated _worldObjectAssociated;

        private void Start()
        {
            _machineGetInRange = this.gameObject.AddComponent<MachineGetInRange>();
            _instancedAutocrafters++;
            // Delegate cached once so each scan reuses it.
            _getInRangeCallback = GetInRange;

            _worldObjectsRecipeRO = _worldObjectsRecipe.AsReadOnly();
            _worldObjectAssociated = GetComponent<WorldObjectAssociated>();
            // Instance n waits n/10 seconds before its loop starts, e.g. the third crafter to
            // start waits 0.3 s, which spreads the scans of many crafters over time.
            Invoke("StartWithDelay", _instancedAutocrafters / 10f);
            base.Start();
        }

        private void StartWithDelay()
        {
            StartCoroutine(TryToCraft(craftEveryXSec));
        }

        public void SetAutoCrafterInventory(Inventory autoCrafterInventory)
        {
            _autoCrafterInventory = autoCrafterInventory;
        }

        public void SetHasEnergy(bool hasEnergy)
        {
            _hasEnergy = hasEnergy;
        }

        /// <summary>
        /// Runs for the component's lifetime; unpowered ticks only wait.
        /// </summary>
        IEnumerator TryToCraft(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (_hasEnergy)
                {
                    _timeHasCrafted = Time.time;
                    if (_autoCrafterInventory != null && !_autoCrafterInventory.IsFull() && _worldObjectAssociated.GetWorldObject() != null)
                    {
                        // Only the first linked group is crafted; with none linked the tick does
                        // nothing.
                        List<Group> linkedGroups = _worldObjectAssociated.GetWorldObject().GetLinkedGroups();
                        if (linkedGroups != null && linkedGroups.Count > 0)
                        {
                            SetItemsInRange();
                            CraftIfPossible(linkedGroups[0]);
                        }
                    }
                }
                yield return wait;
            }
        }

        void SetItemsInRange()
        {
            _worldObjectsInRange.Clear();
            _groupsInRangeForListing.Clear();

            // GetInRange is the callback handed over here; it refills the two lists just cleared.
            _machineGetInRange.GetGroupsInRange(range, _getInRangeCallback);
        }

        /// <summary>
        /// Items in range contribute themselves; other groups contribute only if they carry an
        /// inventory, in which case the server also adds every object stored inside it.
        /// </summary>
        private void GetInRange(GameObject go, Group group)
        {
            if (group is GroupItem)
            {
                // Only the server collects world objects, so only the server has ingredients to
                // match; clients still build the listing.
                if (NetworkManager.Singleton.IsServer)
                {
                    WorldObjectAssociated worldObjectAssociatedPresent =
                        go.GetComponentInChildren<WorldObjectAssociated>();
                    if (worldObjectAssociatedPresent == null)
                    {
                        return;
                    }

                    _worldObjectsInRange.Add(worldObjectAssociatedPresent.GetWorldObject());
                }

                _groupsInRangeForListing.Add(group);
            }
            else
            {
                // Inventory Associated
                InventoryAssociated inventoryAssociated = go.GetComponentInChildren<InventoryAssociated>();
                // A proxy alone adds the group to the listing; the server takes items only from an
                // inventoryAssociated.
                if (inventoryAssociated != null || go.GetComponentInChildren<InventoryAssociatedProxy>() != null)
                {
                    _groupsInRangeForListing.Add(group);
                    if (NetworkManager.Singleton.IsServer && inventoryAssociated != null)
                    {
                        foreach (WorldObject worldObject in InventoriesHandler.Instance
                                     .GetInventoryById(inventoryAssociated.GetInventoryId())
                                     .GetInsideWorldObjects())
                        {
                            _worldObjectsInRange.Add(worldObject);
                        }
                    }
                }
            }
        }

        void CraftIfPossible(Group linkedGroup)
        {
            // Craft if all the essential ingredients are present in Range via the magnet && energy level Ok
            List<Group> ingredients = linkedGroup.GetRecipe().GetIngredientsGroupInRecipe();
            // Copies the ingredients instead of using the recipe's list, because matching removes
            // entries and the recipe itself must stay intact.
            _recipeCopy.Clear();
            foreach (Group ingredient in ingredients)
            {
                _recipeCopy.Add(ingredient);
            }

            _worldObjectsRecipe.Clear();
            foreach (WorldObject worldObject in _worldObjectsInRange)
            {
                // List.Remove drops one occurrence, so a recipe needing two of a group needs two
                // distinct objects; e.g. recipe [Iron, Iron, Water] with candidates [Iron, Water,
                // Iron] empties the copy on the third candidate.
                if (_recipeCopy.Contains(worldObject.GetGroup()))
                {
                    _recipeCopy.Remove(worldObject.GetGroup());
                    _worldObjectsRecipe.Add(worldObject);
                    // Stops as soon as the recipe is covered, so no extra object is picked for
                    // destruction.
                    if (_recipeCopy.Count == 0)
                    {
                        break;
                    }
                }
            }

            // Any uncovered ingredient leaves the copy non-empty, and then nothing is consumed.
            if (_recipeCopy.Count == 0)
            {
                // We have enough ingredient to craft the wanted item
                WorldObjectsHandler.Instance.DestroyWorldObjects(_worldObjectsRecipeRO, true);

                InventoriesHandler.Instance.AddItemToInventory(linkedGroup, _autoCrafterInventory);
                // visual
                CraftAnimation((GroupItem)linkedGroup, true);
                CraftManager.AddOneToTotalCraft();
            }
        }

        /// <summary>
        /// Triggers a fresh scan and returns the shared static list, which the next scan by any
        /// crafter clears and refills.
        /// </summary>
        public List<Group> GetGroupsInRangeForListing()
        {
            SetItemsInRange();
            return _groupsInRangeForListing;
        }

        public float GetRange()
        {
            return range;
        }

        public float GetLoaderStatus()
        {
            // Fraction of the interval elapsed since the last attempt, clamped to 0..1; e.g. with
            // craftEveryXSec 5, an attempt at 10 s and the time now 12 s gives 0.4.
            return Mathf.InverseLerp(_timeHasCrafted, _timeHasCrafted + craftEveryXSec, Time.time);
        }
    }
}
