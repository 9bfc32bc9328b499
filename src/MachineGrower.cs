/*
 * Grows a displayed plant from the seed in the machine's inventory and, for produce machines,
 * spawns a grabbable world object when growth reaches 100. The server reacts to inventory changes:
 * a seed triggers StartGrowing, which instantiates the growable's model under spawnPoint scaled to
 * the current growth, while an empty inventory resets growth to the minimum. UpdateSize then
 * enlarges the model each interval while powered and writes growth through SetGrowthValue, which
 * at 100 swaps the model for a real object. Grabbing that object consumes or returns the seed.
 * Growth lives in GrowthProxy, and after the first update each change is forwarded to
 * ConstructibleProxy.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGrower : MachineGrowerBase
    {
        public GameObject spawnPoint;
        public float growSpeed;
        public float rotateSpeed;
        /// <summary>
        /// Percent chance, compared against an integer roll, that the seed returns to the inventory
        /// when produce is grabbed.
        /// </summary>
        public float chanceOfGettingSeedsOnHundred;

        [Tooltip("Optionnal : If we want things to rotate with the grower while it grows")]
        public List<GameObject> thingsToRotate;

        [Tooltip("If checked : spawn a world object when grown. ie: For vegetables")]
        public bool spawnWorldObjectWhenFullyGrow = false;
        public bool isTree = false;

        private Inventory _inventory;
        private GameObject _instantiatedGameObject;
        private bool _hasEnergy;
        private GrowthProxy _growth;
        /// <summary>
        /// Growth fraction applied when the inventory empties: 0.3 becomes growth 30 in
        /// StopGrowing.
        /// </summary>
        private float _minGrowth = 0.3f;
        /// <summary>
        /// Seconds between size steps, adjusted by Performances in Start; each step is also scaled
        /// by it, so growth per second stays growSpeed times 100.
        /// </summary>
        private float _updateSizeInterval = 0.5f;
        /// <summary>
        /// Suppresses the ConstructibleProxy update on the first inventory callback, which
        /// SetGrowerInventory fires itself.
        /// </summary>
        private bool _firstUpdate = true;

        void Start()
        {
            _growth = GetComponent<GrowthProxy>();
            _updateSizeInterval = Performances.ReduceFloatAccordingToLevel(_updateSizeInterval, -70);
            StartCoroutine(UpdateSize());
            if (Application.isEditor)
            {
                // In the editor, plants grow ten times faster.
                growSpeed *= 10;
            }
        }

        public void SetGrowerInventory(Inventory inventory)
        {
            // SetGrowerInventory can run before Start, so it fetches and initialises the proxy
            // itself.
            if (_growth == null)
            {
                _growth = GetComponent<GrowthProxy>();
                _growth.InitGrowth();
            }

            _inventory = inventory;
            _inventory.inventoryContentModified += OnInventoryModified;
            // Runs the handler once, so a seed already present at load resumes growing.
            OnInventoryModified();
        }

        public void SetHasEnergy(bool hasEnergy)
        {
            _hasEnergy = hasEnergy;
            this.enabled = _hasEnergy;
        }

        private void SetGrowthValue(float value)
        {
            if (_growth == null)
            {
                _growth = GetComponent<GrowthProxy>();
            }

            _growth.SetGrowth(value);
            // Only on the server, only for spawning machines, and only at exactly 100 is the
            // display model turned into a real object.
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer && spawnWorldObjectWhenFullyGrow && math.abs(value - 100) < math.EPSILON)
            {
                Destroy(_instantiatedGameObject);
                // Also destroy current growing in networked state
                GetComponent<ConstructibleProxy>().MachineGrowerDestroyGrowingServerRpc();
                // The seed is the first inventory object, and its growable group is what gets
                // spawned.
                WorldObject linkedWorldObject = _inventory.GetInsideWorldObjects()[0];
                GroupItem group = ((GroupItem)linkedWorldObject.GetGroup()).GetGrowableGroup();
                // The display's rotation can still be read here because Unity defers Destroy to
                // the end of the frame.
                WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(group, spawnPoint.transform.position,
                    _instantiatedGameObject.transform.rotation, false, false, true, spawnedGameObject =>
                    {
                        // Grabbing the spawned produce calls OnVegetableGrabed, which settles the
                        // seed.
                        spawnedGameObject.GetComponentInChildren<ActionGrabable>().grabedEvent +=
                            OnVegetableGrabed;
                        linkedWorldObject.SetLockInInventoryTime(Time.time + 0.01f);
                    });
            }
        }

        public void DestroyGrowing()
        {
            if (_instantiatedGameObject != null)
            {
                Destroy(_instantiatedGameObject);
            }

            // Forcing 100 goes through SetGrowthValue, so on a spawning server machine this also
            // spawns the produce.
            SetGrowthValue(100);
        }

        /// <summary>
        /// When an item is added, run the growth process with the corresponding Growable
        /// </summary>
        private void OnInventoryModified(WorldObject worldObjectModified = null, bool added = false)
        {
            if (!NetworkManager.Singleton.IsServer)
            {
                // Only allow server to instantiate object
                return;
            }

            // Stays null when the inventory is empty or the produce is already grown;
            // ConstructibleProxy then receives hash 0.
            Group growableGroup = null;
            if (_inventory.GetInsideWorldObjects().Count > 0)
            {
                // Stored growth runs from 0 to 100; e.g. 45 becomes 0.45 here and 45 again when
                // passed on, so the model starts at scale 0.45.
                float growthValue = _growth.GetGrowth() / 100;
                // Finished produce from a saved game is not regrown; after 2.5 seconds
                // HandleAlreadyGrownObject reconnects to the object that was already spawned.
                if (math.abs(growthValue - 1) < math.EPSILON && spawnWorldObjectWhenFullyGrow == true)
                {
                    // There was already a grown item in the inventory when the load was terminated
                    Invoke("HandleAlreadyGrownObject", 2.5f);
                }
                else
                {
                    growableGroup = ((GroupItem)_inventory.GetInsideWorldObjects()[0].GetGroup()).GetGrowableGroup();
                    StartGrowing(growableGroup, growthValue * 100);
                }
            }
            else
            {
                StopGrowing();
            }

            if (!_firstUpdate)
            {
                GetComponent<ConstructibleProxy>().MachineGrowerUpdate(growableGroup == null ? 0 : growableGroup.stableHashCode , _growth.GetGrowth()); 
            }

            _firstUpdate = false;
        }

        public void StartGrowing(Group growableGroup, float growthValue)
        {
            if (growableGroup == null)
            {
                // WorldObject has been removed from inventory
                return;
            }

            GameObject gameObjectRes = growableGroup.GetAssociatedGameObject();
            if (gameObjectRes != null && spawnPoint != null)
            {
                // A fully grown spawning machine shows no model, since its produce exists as its
                // own object.
                if (growthValue < 100 || spawnWorldObjectWhenFullyGrow == false)
                {
                    _instantiatedGameObject = Instantiate(gameObjectRes, spawnPoint.transform);
                    _instantiatedGameObject.transform.localScale = new Vector3(growthValue / 100, growthValue / 100,
                        growthValue / 100);
                    // The display copy loses ActionGrabable, so only the spawned produce can be
                    // picked up.
                    if (_instantiatedGameObject.GetComponent<ActionGrabable>())
                    {
                        Destroy(_instantiatedGameObject.GetComponent<ActionGrabable>());
                    }
                    if(isTree)
                    {
                        // Searches this machine's children: the first VegetationTree found keeps
                        // its object, loses the component and is recentred, and every other one is
                        // destroyed.
                        VegetationTree[] vegetationTrees = GetComponentsInChildren<VegetationTree>();
                        for(int i = 0; i < vegetationTrees.Length; i++)
                        {
                            VegetationTree vegetationTree = vegetationTrees[i];
                            if(i == 0)
                            {
                                Destroy(vegetationTree.GetComponent<VegetationTree>());
                                vegetationTree.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                            }
                            else
                            {
                                Destroy(vegetationTree.gameObject);
                            }
                        }
                    }
                }
                
                // Growth is written even when no model is created.
                SetGrowthValue(growthValue);
                enabled = true;
            }
        }

        public void StopGrowing()
        {
            // set min growth
            SetGrowthValue(Mathf.RoundToInt(_minGrowth * 100));
            if (_instantiatedGameObject != null)
            {
                Destroy(_instantiatedGameObject);
            }

            // Cleared so that UpdateSize and Update stop acting on a model.
            _instantiatedGameObject = null;
        }

        IEnumerator UpdateSize()
        {
            var wait = new WaitForSeconds(_updateSizeInterval);
            while (true)
            {
                // Grows only while a model exists, power is on and growth is below 100.
                if (_instantiatedGameObject != null && _hasEnergy && _growth.GetGrowth() < 100)
                {
                    // The scale is uniform, so a distance under 0.1 from (1,1,1) means a scale
                    // above about 0.942, at which point growth is set straight to 100.
                    if (Vector3.Distance(_instantiatedGameObject.transform.localScale, new Vector3(1f, 1f, 1f)) >
                        0.1f)
                    {
                        _instantiatedGameObject.transform.localScale +=
                            new Vector3(growSpeed * _updateSizeInterval, growSpeed * _updateSizeInterval,
                                growSpeed * _updateSizeInterval);
                        // E.g. growSpeed 0.02 with interval 0.5 moves the scale from 0.30 to 0.31,
                        // giving growth 31.
                        float growthValue = Mathf.RoundToInt(_instantiatedGameObject.transform.localScale.x * 100);
                        SetGrowthValue(growthValue);
                    }
                    else
                    {
                        SetGrowthValue(100);
                    }
                }

                yield return wait;
            }
        }


        // Update on Client and on Server
        void Update()
        {
            // Rotates every frame on clients and server under the same conditions as growth, plus
            // a positive rotateSpeed; the speed is per frame, not per second.
            if (_instantiatedGameObject != null && _hasEnergy && _growth.GetGrowth() < 100 && rotateSpeed > 0)
            {
                _instantiatedGameObject.transform.Rotate(new Vector3(0, (rotateSpeed), 0));
                foreach (GameObject go in thingsToRotate)
                {
                    go.transform.Rotate(new Vector3(0, (rotateSpeed), 0));
                }
            }
        }

        /// <summary>
        /// For TypeOfGrowth : item grown inside machine so when grabbed it just get removed from Inventory
        /// </summary>
        private void OnVegetableGrabed(WorldObject worldObjectGrabed, bool showNotification = true)
        {
            // The seed is the first inventory object; it is removed before the roll decides
            // whether it comes back.
            WorldObject seedWorldObject = _inventory.GetInsideWorldObjects()[0];
            InventoriesHandler.Instance.RemoveItemFromInventory(seedWorldObject, _inventory, false);
            // Chance of obtaining Seed 2 times More
            if (chanceOfGettingSeedsOnHundred >= UnityEngine.Random.Range(0, 100))
            {
                // The roll is an integer from 0 to 99, so a chance of 30 succeeds on rolls 0
                // through 30, 31 out of 100; the lock time is reset to 0 before the seed is
                // re-added.
                seedWorldObject.SetLockInInventoryTime(0);
                InventoriesHandler.Instance.AddItemToInventory(seedWorldObject, _inventory);
            }
            else
            {
                WorldObjectsHandler.Instance.DestroyWorldObject(seedWorldObject);
            }
        }

        /// <summary>
        /// When an inventory has already an item but machine is opened after terminating game (indoor program crash)
        /// All saved WorldObject (including the grown vegetable) should be already spawned.
        /// So we need to get it back and add the onGrabbed
        /// </summary>
        private void HandleAlreadyGrownObject()
        {
            WorldObject seedWorldObject = _inventory.GetInsideWorldObjects()[0];
            // find the spawned object
            Dictionary<int, WorldObject> allActualWorldObject = WorldObjectsHandler.Instance.GetAllWorldObjects();
            float maxMagnitude = 0.2f; // If the spawnpoint moved for some reason the ref object could not be found
            // Takes the first world object with a live game object within 0.2 units of spawnPoint
            // as the produce; if none matches, nothing is hooked.
            foreach (KeyValuePair<int, WorldObject> kp in allActualWorldObject)
            {
                WorldObject ref_worldObject = kp.Value;
                if (ref_worldObject.GetGameObject() != null)
                {
                    float magnitude = (ref_worldObject.GetPosition() - spawnPoint.transform.position).magnitude;
                    if (magnitude < maxMagnitude)
                    {
                        ActionGrabable actionGrabable = ref_worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>();
                        if (actionGrabable != null)
                        {
                            actionGrabable.grabedEvent += OnVegetableGrabed;
                        }
                        seedWorldObject.SetLockInInventoryTime(Time.time + 0.01f);
                        break;
                    }
                }
            }
        }

        public float GetChanceOfGettingSeedsOnHundred()
        {
            return chanceOfGettingSeedsOnHundred;
        }

        public float GetGrowthSpeed()
        {
            return growSpeed;
        }
    }
}
