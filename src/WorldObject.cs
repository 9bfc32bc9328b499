/*
 * Holds the saved state of one object in the world: its id, group, position and rotation, color,
 * text, linked inventory and groups, growth, genetics, hunger, energy and per-unit generation
 * rates. When the group is a GroupConstructible, both constructors copy that group's generation
 * rate for seven unit types and set every multiplier to zero. GetUnitGeneration combines that rate
 * with the energy level and the multiplier. A zero position counts as not placed, so
 * ResetPositionAndRotation also takes the object out of the world. The inventory lock is stored as
 * a Time.time deadline, and GetIsLockedInInventory and GetLockStage derive their values from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

namespace SpaceCraft
{
    public class WorldObject
    {
        private int _id;
        private Group _group;
        private Vector3 _position;
        private Quaternion _rotation;
        private Color _color;
        private string _text;
        private List<Group> _linkedGroups;
        private int _linkedInventoryId;
        private List<int> _panelsId;
        private float _growth;
        private GameObject _worldGameObject;
        /// <summary>
        /// Base generation per unit type. It is filled only for constructible groups, so objects of
        /// any other group have an empty map and report zero generation unless SetUnitGeneration
        /// adds entries.
        /// </summary>
        private Dictionary<DataConfig.WorldUnitType, float> _unitsGenerations = new();
        /// <summary>
        /// Multiplier per unit type, where zero means no multiplier. Like the rates, it is filled
        /// only for constructible groups.
        /// </summary>
        private Dictionary<DataConfig.WorldUnitType, float> _unitsMultiplier = new();
        private int _setting;
        /// <summary>
        /// Starts at 1, so generation is not scaled down until SetEnergy is called.
        /// </summary>
        private float _energyLevel = 1f;
        private DataConfig.GeneticTraitType _geneticTraitType;
        private int _geneticTraitValue;
        private float _hunger;
        private float _petTime;
        private bool _dontSaveMe;
        /// <summary>
        /// A Time.time deadline. Zero means no lock is pending.
        /// </summary>
        private float _lockInInventoryTime = 0;
        private bool _isFromDb;

        /// <summary>
        /// geneticTraitIndex is cast to the enum as it is, and panelsId and linkedGroups may be
        /// null.
        /// </summary>
        public WorldObject(int id, Group group, Vector3 position, Quaternion rotation, Color color, string text, List<Group> linkedGroups, int linkedInventoryId = 0, List<int> panelsId = null, int growth = 0, int setting = 0, int geneticTraitIndex = 0, int geneticTraitValue = 0, float hunger = 0)
        {
            _id = id;
            _group = group;
            _position = position;
            _rotation = rotation;
            _color = color;
            _text = text;
            _linkedInventoryId = linkedInventoryId;
            _panelsId = panelsId;
            _growth = growth;
            _linkedGroups = linkedGroups;
            _setting = setting;
            _geneticTraitType = (DataConfig.GeneticTraitType)geneticTraitIndex;
            _geneticTraitValue = geneticTraitValue;
            _hunger = hunger;
            SetUnitsGeneration();
        }
        
        /// <summary>
        /// The other fields keep their defaults: a zero position, which makes the object unplaced,
        /// null lists and energy 1.
        /// </summary>
        public WorldObject(int id, Group group)
        {
            _id = id;
            _group = group;
            SetUnitsGeneration();
        }
        
        /// <summary>
        /// Returning early leaves both dictionaries empty. GetUnitGeneration and GetUnitMultiplier
        /// then return 0, and HasUnitGeneration returns false.
        /// </summary>
        private void SetUnitsGeneration()
        {
            if (_group == null || _group is not GroupConstructible)
            {
                return;
            }
            GroupConstructible groupConstructible = (GroupConstructible)_group;
            _unitsGenerations[DataConfig.WorldUnitType.Oxygen] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Oxygen);
            _unitsGenerations[DataConfig.WorldUnitType.Pressure] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Pressure);
            _unitsGenerations[DataConfig.WorldUnitType.Heat] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Heat);
            _unitsGenerations[DataConfig.WorldUnitType.Energy] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy);
            _unitsGenerations[DataConfig.WorldUnitType.Plants] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Plants);
            _unitsGenerations[DataConfig.WorldUnitType.Insects] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Insects);
            _unitsGenerations[DataConfig.WorldUnitType.Animals] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Animals);
            _unitsMultiplier[DataConfig.WorldUnitType.Oxygen] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Pressure] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Heat] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Energy] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Plants] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Insects] = 0;
            _unitsMultiplier[DataConfig.WorldUnitType.Animals] = 0;
        }

        public Group GetGroup()
        {
            return _group;
        }

        public int GetId()
        {
            return _id;
        }

        public Vector3 GetPosition()
        {
            return _position;
        }

        public Quaternion GetRotation()
        {
            return _rotation;
        }
        
        public Color GetColor()
        {
            return _color;
        }

        public string GetText()
        {
            return _text;
        }

        public List<int> GetPanelsId()
        {
            return _panelsId;
        }
        
        public float GetGrowth()
        {
            return _growth;
        }

        /// <summary>
        /// Placement comes from a non-zero position, so an object lying exactly at the world origin
        /// also counts as unplaced.
        /// </summary>
        public bool GetIsPlaced()
        {
            return math.lengthsq((float3)_position) > 0f;
        }

        public bool GetDontSaveMe()
        {
            return _dontSaveMe;
        }
        
        public int GetLinkedInventoryId()
        {
            return _linkedInventoryId;
        }
        
        public bool HasLinkedInventory()
        {
            // Only positive ids count as linked, so the constructor default of 0 means no linked
            // inventory.
            return _linkedInventoryId > 0;
        }
        
        public float GetEnergy()
        {
            return _energyLevel;
        }

        public bool GetIsFromDb()
        {
            return _isFromDb;
        }

        public List<Group> GetLinkedGroups()
        {
            return _linkedGroups;
        }

        public int GetSetting()
        {
            return _setting;
        }

        public int GetGeneticTraitValue()
        {
            return _geneticTraitValue;
        }
        
        public DataConfig.GeneticTraitType GetGeneticTraitType()
        {
            return _geneticTraitType;
        }
        
        public float GetHunger()
        {
            return _hunger;
        }
        
        public float GetPetTime()
        {
            return _petTime;
        }

        public bool HasLinkedGroups()
        {
            return _linkedGroups != null && _linkedGroups.Count > 0;
        }
        
        public GameObject GetGameObject()
        {
            return _worldGameObject;
        }

        public float GetUnitGeneration(DataConfig.WorldUnitType worldUnitType)
        {
            // Returns 0 when either map lacks the type.
            if (!_unitsGenerations.ContainsKey(worldUnitType) || !_unitsMultiplier.ContainsKey(worldUnitType))
            {
                return 0;
            }
            // A multiplier below EPSILON, including the initial 0, counts as 1. For example, rate
            // 2, energy 0.5 and multiplier 0 give 2 × 0.5 × 1 = 1, and with multiplier 3 they give
            // 3.
            return _unitsGenerations[worldUnitType] * _energyLevel * (_unitsMultiplier[worldUnitType] < math.EPSILON ? 1f : _unitsMultiplier[worldUnitType]);
        }

        public float GetUnitMultiplier(DataConfig.WorldUnitType worldUnitType)
        {
            return !_unitsMultiplier.TryGetValue(worldUnitType, out float multiplier) ? 0f : multiplier;
        }

        public bool GetIsLockedInInventory()
        {
            // True only when a deadline has been set (above 0) and Time.time has passed it.
            return Time.time > _lockInInventoryTime && _lockInInventoryTime > 0;
        }

        public float GetLockStage()
        {
            // Progress toward the lock, or 0 when no deadline is set. With
            // timeBeforeLockInInventory at 10 and the deadline 6 seconds away, this gives 1 − 6/10
            // = 0.4. It reaches 1 at the deadline and goes above 1 after it.
            return _lockInInventoryTime < math.EPSILON ? 0f : 1f - (_lockInInventoryTime - Time.time) / GameConfig.timeBeforeLockInInventory;
        }
        
        public bool HasUnitGeneration()
        {
            // The Oxygen key stands for all seven, since SetUnitsGeneration adds them together.
            // The others are read through the indexer, so they must be present as well.
            if (!_unitsGenerations.ContainsKey(DataConfig.WorldUnitType.Oxygen))
            {
                return false;
            }
            
            return _unitsGenerations[DataConfig.WorldUnitType.Oxygen] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Pressure] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Heat] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Energy] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Plants] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Insects] > 0 ||
                   _unitsGenerations[DataConfig.WorldUnitType.Animals] > 0;
        }
        
        public void SetPanelsId(List<int> panelsId)
        {
            _panelsId = panelsId;
        }

        public void SetDontSaveMe(bool dontSaveMe)
        {
            _dontSaveMe = dontSaveMe;
        }
        
        public void SetLinkedInventoryId(int inventoryId)
        {
            _linkedInventoryId = inventoryId;
        }

        public void SetLockInInventoryTime(float lockInInventoryTime)
        {
            _lockInInventoryTime = lockInInventoryTime;
        }

        public void SetColor(Color color)
        {
            _color = color;
        }

        public void SetText(string text)
        {
            _text = text;
        }
        
        public void SetGrowth(float growth)
        {
            _growth = growth;
        }

        public void SetEnergy(float energyLevel)
        {
            _energyLevel = energyLevel;
        }

        public void SetIsFromDb(bool isFromDb)
        {
            _isFromDb = isFromDb;
        }

        public void SetLinkedGroups(List<Group> groups)
        {
            _linkedGroups = groups;
        }

        public void SetSetting(int setting)
        {
            _setting = setting;
        }
        
        public void SetGeneticTraitType(DataConfig.GeneticTraitType geneticTraitType)
        {
            _geneticTraitType = geneticTraitType;
        }
        
        public void SetGeneticTraitValue(int geneticTraitValue)
        {
            _geneticTraitValue = geneticTraitValue;
        }
        
        public void SetHunger(float hunger)
        {
            _hunger = hunger;
        }
        
        public void SetPetTime(float time)
        {
            _petTime = time;
        }
        
        public void SetGameObject(GameObject gameObject)
        {
            _worldGameObject = gameObject;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            _position = position;
            _rotation = rotation;
        }

        public void ResetPositionAndRotation()
        {
            _position = Vector3.zero;
            // The rotation becomes an all-zero quaternion rather than Quaternion.identity.
            _rotation = new Quaternion(0, 0, 0, 0);
        }

        public void SetUnitGeneration(DataConfig.WorldUnitType worldUnitType, float worldUnitGenerationValue)
        {
            // Replaces the group's rate for this object only. ResetUnitGeneration restores the
            // group's rate.
            _unitsGenerations[worldUnitType] = worldUnitGenerationValue;
        }

        public void ResetUnitGeneration(DataConfig.WorldUnitType worldUnitType)
        {
            // Needs the group to be a GroupConstructible, otherwise the cast throws.
            _unitsGenerations[worldUnitType] = ((GroupConstructible)_group).GetGroupUnitGeneration(worldUnitType);
        }

        public void AddUnitGenerationMultiplier(DataConfig.WorldUnitType worldUnitType, float multiplier)
        {
            // Multipliers add up: adding 0.5 and then 1 leaves 1.5. The key must already exist,
            // which means a constructible group, or += throws KeyNotFoundException.
            _unitsMultiplier[worldUnitType] += multiplier;
        }

        public void ResetUnitGenerationMultiplier(DataConfig.WorldUnitType worldUnitType)
        {
            // A zero multiplier makes GetUnitGeneration use a factor of 1.
            _unitsMultiplier[worldUnitType] = 0;
        }
    }
}
