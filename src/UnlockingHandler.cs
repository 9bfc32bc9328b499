/*
 * Works on the unlocking data's ten tier lists in tier order, skipping null ones.
 * GetUnlockableGroupsUnderUnit collects, across all tiers, the groups tied to a given world unit
 * that are already unlocked. GetUnlockableGroup returns a random locked group from the first tier
 * that still has any, or null once every tier is done. PlayAudioOnDecode plays the decode clip
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The groups of the unlocking data: each is unlocked once its world unit reaches its unlocking value; blueprints decode
    /// a random group of the first tier that still has locked groups.
    /// </summary>
    public class UnlockingHandler : MonoBehaviour
    {
        public UnlockingData unlockingData;
        public AudioSource audioSource;
        public AudioClip audioOnDecode;

        public IEnumerable<Group> GetUnlockableGroupsUnderUnit(DataConfig.WorldUnitType worldUnitType)
        {
            List<Group> groups = new List<Group>();
            foreach (List<GroupData> tier in GetTiers())
            {
                foreach (GroupData groupData in tier)
                {
                    Group group = GroupsHandler.GetGroupViaId(groupData.id);
                    // Groups that GroupsHandler cannot find by id are skipped.
                    if (groupData.unlockingWorldUnit == worldUnitType && group != null && group.GetUnlockingInfos().GetIsUnlocked())
                    {
                        groups.Add(group);
                    }
                }
            }
            return groups;
        }

        public Group GetUnlockableGroup()
        {
            foreach (List<GroupData> tier in GetTiers())
            {
                List<Group> lockedGroups = new List<Group>();
                foreach (GroupData groupData in tier)
                {
                    Group group = GroupsHandler.GetGroupViaId(groupData.id);
                    // A group counts as locked only if neither its world unit nor the global
                    // unlock list has unlocked it.
                    if (group != null && !group.GetUnlockingInfos().GetIsUnlocked() && !group.GetIsGloballyUnlocked())
                    {
                        lockedGroups.Add(group);
                    }
                }
                // A tier with nothing locked falls through to the next, so later tiers are reached
                // only when earlier ones are exhausted.
                if (lockedGroups.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound; for example, 3 locked
                    // groups give an index of 0, 1 or 2.
                    return lockedGroups[Random.Range(0, lockedGroups.Count)];
                }
            }
            return null;
        }

        public void PlayAudioOnDecode()
        {
            audioSource.PlayOneShot(audioOnDecode);
        }

        private IEnumerable<List<GroupData>> GetTiers()
        {
            // The array order, tier 1 to tier 10, decides which tier GetUnlockableGroup draws from
            // first.
            List<GroupData>[] tiers = { unlockingData.tier1GroupToUnlock, unlockingData.tier2GroupToUnlock, unlockingData.tier3GroupToUnlock, unlockingData.tier4GroupToUnlock, unlockingData.tier5GroupToUnlock,
                unlockingData.tier6GroupToUnlock, unlockingData.tier7GroupToUnlock, unlockingData.tier8GroupToUnlock, unlockingData.tier9GroupToUnlock, unlockingData.tier10GroupToUnlock };
            foreach (List<GroupData> tier in tiers)
            {
                if (tier != null)
                {
                    yield return tier;
                }
            }
        }
    }
}
