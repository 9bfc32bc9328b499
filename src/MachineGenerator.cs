/*
 * Adds items to the machine's inventory at a fixed interval while it is powered and not full. The
 * pool of candidate groups starts from groupDatas and grows with vein groups found under the
 * machine by SetMiningRayGeneration once the planet is loaded. It also gains groupDatasTerraStage
 * while worldUnitsHandler reports the world between stages for terraStage. When
 * setGroupsDataViaLinkedGroup is set, the pool is replaced by the world object's linked groups.
 * The loop starts only when SetGeneratorInventory is called, and AddToGenerationSpeedMultiplier
 * restarts it with a new interval.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    /// <summary>
    /// Generate items at defined interval
    /// </summary>
    
    [RequireComponent(typeof(WorldObjectAssociated))]
    [RequireComponent(typeof(InventoryAssociated))]
    public class MachineGenerator : MonoBehaviour
    {
        /// <summary>
        /// Miner : groups = OreVein.group
        /// Typical hand drill : miningRays = 5
        /// </summary>

        public int spawnEveryXSec;
        /// <summary>
        /// Picks are uniform over entries, so duplicates weight the odds; mining rays add each vein
        /// group miningRays times, raising its share.
        /// </summary>
        public List<GroupData> groupDatas;
        [Tooltip("Each miningRays will add a groups found in the pool of groupDatas")]
        public int miningRays = 0;
        public List<OreVeinIdentifer> oreAllowedToMine;
        [Tooltip("If checked, groupDatas will be set to linked groups")]
        public bool setGroupsDataViaLinkedGroup;
        [Tooltip("Generate other resources after a certain terraStage is reached")]
        public TerraformStage terraStage;
        public List<GroupData> groupDatasTerraStage;

        private Inventory inventory;
        private WorldObject worldObject;
        private bool hasEnergy = false;
        /// <summary>
        /// Divides spawnEveryXSec; starts at 1 and changes only through
        /// AddToGenerationSpeedMultiplier.
        /// </summary>
        private float speedMultiplier = 1;
        private WorldUnitsHandler worldUnitsHandler;

        void Start()
        {
            // The Miner is set from ray after the planet is loaded
            PlanetLoader planetLoader = Managers.GetManager<PlanetLoader>();
            // Until the planet reports loaded, the raycast is deferred to the planetIsLoaded
            // event.
            if (!planetLoader.GetIsLoaded())
            {
                planetLoader.planetIsLoaded += SetMiningRayGeneration;
            }
            else
            {
                SetMiningRayGeneration();
            }
        }

        public void SetGeneratorInventory(Inventory _inventory)
        {
            inventory = _inventory;
            // The world object is read here, so linked-group generation depends on this call
            // having run.
            worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            // In the editor and in trailer builds, the interval is forced to 1 second.
            if (Application.isEditor)
            {
                spawnEveryXSec = 1;
            }
            if (GameConfig.IsTrailerBuild)
            {
                spawnEveryXSec = 1;
            }

            // The first loop uses spawnEveryXSec as set; the multiplier only takes effect when
            // AddToGenerationSpeedMultiplier restarts the loop.
            StartCoroutine(TryToGenerate(spawnEveryXSec));
        }

        public void SetHasEnergy(bool _hasEnergy)
        {
            hasEnergy = _hasEnergy;
            // In Unity, disabling the component does not stop its coroutines, so the loop keeps
            // ticking and relies on hasEnergy.
            this.enabled = hasEnergy;
        }

        IEnumerator TryToGenerate(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                // Waits before the first item, so nothing appears right after the loop starts.
                yield return wait;
                if (hasEnergy)
                {
                    if (!inventory.IsFull())
                    {
                        GenerateAnObject();
                    }
                }
            }
        }

        private void GenerateAnObject()
        {
            if (worldUnitsHandler == null)
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }

            // Without the handler, this tick generates nothing.
            if (worldUnitsHandler == null)
            {
                return;
            }
            
            Group group = null;
            if (groupDatas.Count > 0)
            {
                // A copy, so the terraform extras are added for this pick only, without growing
                // groupDatas.
                List<GroupData> tmpGroupDatas = new List<GroupData>(groupDatas);
                if (groupDatasTerraStage.Count > 0 && worldUnitsHandler.IsWorldValuesAreBetweenStages(terraStage))
                {
                    tmpGroupDatas.AddRange(groupDatasTerraStage);
                }
                // Random.Range with ints excludes the upper bound, giving an index from 0 to
                // Count-1.
                group = GroupsHandler.GetGroupViaId(tmpGroupDatas[Random.Range(0, tmpGroupDatas.Count)].id);
            }

            // With this flag the linked groups override the pool pick; with no linked groups
            // nothing is generated.
            if (setGroupsDataViaLinkedGroup)
            {
                if (worldObject.GetLinkedGroups() != null && worldObject.GetLinkedGroups().Count > 0)
                {
                    group = worldObject.GetLinkedGroups()[Random.Range(0, worldObject.GetLinkedGroups().Count)];
                }
                else
                {
                    group = null;
                }
            }

            if (group != null)
            {
                InventoriesHandler.Instance.AddItemToInventory(group, inventory);
            }
        }

        public void AddToGenerationSpeedMultiplier(float _speedMultiplierToAdd)
        {
            speedMultiplier += _speedMultiplierToAdd;
            // StopAllCoroutines halts every coroutine on this component before the loop restarts
            // with the new interval.
            StopAllCoroutines();
            StartCoroutine(TryToGenerate(GetGenerationSpeed()));
        }

        public float GetGenerationSpeed()
        {
            // E.g. spawnEveryXSec 60 with a multiplier of 1 + 0.5 gives 60 / 1.5 = 40 seconds.
            return Mathf.Round(spawnEveryXSec / speedMultiplier);
        }

        /// <summary>
        /// Cast a lot of rays from above to verify if there is enough rays touching the ground to add to groupDatas
        /// </summary>
        private void SetMiningRayGeneration()
        {
            if(miningRays <= 0)
            {
                return;
            }
            // The ray starts 25 units above the machine, points straight down, reaches 1000 units
            // and collects every collider on the way.
            Vector3 raycastOrigin = new Vector3 (base.gameObject.transform.position.x, base.gameObject.transform.position.y + 25 , base.gameObject.transform.position.z);
            List<RaycastHit> hits = new List<RaycastHit> (Physics.RaycastAll(new Ray(raycastOrigin, Vector3.up * -1), 1000));
            foreach (RaycastHit hit in hits)
            {
                MachineGenerationGroupVein finalGroup = hit.collider.gameObject.GetComponent<MachineGenerationGroupVein>();
                // Only veins whose identifier is in oreAllowedToMine contribute; e.g. miningRays 5
                // over a vein with one group adds that group 5 times.
                if (finalGroup != null && oreAllowedToMine.Contains(finalGroup.GetOreVeinIdentifer()))
                {
                    foreach (GroupData group in finalGroup.GetGroups())
                    {
                        for (int i = 0; i < miningRays; i++)
                        {
                            groupDatas.Add(group);
                            // Each copy is also offered to an ActionGroupSelector on the same
                            // object, if one is present.
                            if (base.gameObject.GetComponent<ActionGroupSelector>() != null)
                            {
                                base.gameObject.GetComponent<ActionGroupSelector>().AddGroupToList(group);
                            }
                        }

                    }
                }
            }

            if (groupDatas.Count > 0 && base.gameObject.GetComponentInChildren<ActionOpenable>() != null
                && base.gameObject.GetComponentInChildren<ActionOpenable>().GetGroupLoading() == null)
            {
                // Uses the last group added; with no vein under the rays there is none.
                base.gameObject.GetComponentInChildren<ActionOpenable>().SetGroupLoading(groupDatas[groupDatas.Count-1]);
            }
        }
    }
}
