using System;
using UnityEngine;

namespace SpaceCraft
{
    public class Group
    {
        public string id;
        public int stableHashCode;

        private GroupData _groupData;
        private Recipe _recipe;
        private UnlockingInfos _unlockingInfos;

        public Group(GroupData groupData)
        {
            _groupData = groupData;
            id = groupData.id;
            stableHashCode = id.GetStableHashCode();
            _unlockingInfos = new UnlockingInfos(groupData.unlockingWorldUnit, groupData.unlockingValue);
        }

        public string GetId() => id;
        public Sprite GetImage() => _groupData.icon;
        public GameObject GetAssociatedGameObject() => _groupData.associatedGameObject;
        public int GetInventorySize() => _groupData.inventorySize;
        public UnlockingInfos GetUnlockingInfos() => _unlockingInfos;
        public bool GetIsGloballyUnlocked() => UnlockedGroupsHandler.Instance != null && UnlockedGroupsHandler.Instance.IsGloballyUnlocked(this);

        public Recipe GetRecipe()
        {
            // Built on first use: the ingredients are looked up among the groups, all loaded by then.
            return _recipe ??= new Recipe(_groupData.recipeIngredients);
        }

        /// <summary>
        /// A group and its count in a networked list; matched by the group's hash, and made from a hash with a count of 1.
        /// </summary>
        public struct GroupCountData : IEquatable<GroupCountData>
        {
            public int hash;
            public int count;

            public static implicit operator GroupCountData(int groupHash) => new GroupCountData { hash = groupHash, count = 1 };
            public bool Equals(GroupCountData other) => hash == other.hash;
            public override bool Equals(object obj) => obj is GroupCountData other && Equals(other);
            public override int GetHashCode() => hash;
        }

        /// <summary>
        /// The energy made (or used, when negative) by the constructed objects of one group, and their number.
        /// </summary>
        public struct EnergyGroupData : IEquatable<EnergyGroupData>
        {
            public int groupHash;
            public float generation;
            public int number;

            public EnergyGroupData(Group group, float generation)
            {
                groupHash = group.stableHashCode;
                this.generation = generation;
                number = 1;
            }

            public static implicit operator EnergyGroupData(int groupHash) => new EnergyGroupData { groupHash = groupHash };
            public bool Equals(EnergyGroupData other) => groupHash == other.groupHash;
            public override bool Equals(object obj) => obj is EnergyGroupData other && Equals(other);
            public override int GetHashCode() => groupHash;
        }
    }
}
