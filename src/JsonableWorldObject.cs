/*
 * Converts a WorldObject to short-named save fields and back. Position, rotation and colour become
 * strings through DataTreatments. Linked groups are saved as comma-joined group ids and panels as
 * comma-joined ints. ToWorldObject reverses each step and resolves groups through GroupsHandler.
 */
using System;
using System.Collections.Generic;

namespace SpaceCraft
{
    /// <summary>
    /// A world object as the save holds it; groups are saved by id, lists of ids joined by ','.
    /// </summary>
    [Serializable]
    public class JsonableWorldObject
    {
        public int id;
        public string gId;
        public string pos;
        public string rot;
        public string color;
        public string text;
        public string liGrps;
        public int liId;
        public string pnls;
        public float grwth;
        public int set;
        public int trtType;
        public int trtVal;
        public float hunger;

        public JsonableWorldObject()
        {
        }

        public JsonableWorldObject(WorldObject worldObject)
        {
            id = worldObject.GetId();
            gId = worldObject.GetGroup().GetId();
            pos = DataTreatments.Vector3ToString(worldObject.GetPosition());
            rot = DataTreatments.QuaternionToString(worldObject.GetRotation());
            color = DataTreatments.ColorToString(worldObject.GetColor());
            text = worldObject.GetText();
            // No linked groups gives "" rather than null; two groups give their two ids joined by
            // ','.
            liGrps = worldObject.HasLinkedGroups() ? string.Join(",", worldObject.GetLinkedGroups().ConvertAll(group => group.GetId())) : "";
            liId = worldObject.GetLinkedInventoryId();
            // Null panels are saved as "".
            pnls = worldObject.GetPanelsId() != null ? string.Join(",", worldObject.GetPanelsId()) : "";
            grwth = worldObject.GetGrowth();
            set = worldObject.GetSetting();
            trtType = (int)worldObject.GetGeneticTraitType();
            trtVal = worldObject.GetGeneticTraitValue();
            hunger = worldObject.GetHunger();
        }

        public WorldObject ToWorldObject()
        {
            List<Group> linkedGroups = new List<Group>();
            // Empty or null text gives an empty list, so a loaded object gets an empty list rather
            // than null.
            foreach (string groupId in (liGrps ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                linkedGroups.Add(GroupsHandler.GetGroupViaId(groupId));
            }
            List<int> panelsId = new List<int>();
            foreach (string panelId in (pnls ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                // int.Parse throws on an entry that is not a number.
                panelsId.Add(int.Parse(panelId));
            }
            WorldObject worldObject = new WorldObject(id, GroupsHandler.GetGroupViaId(gId), DataTreatments.StringToVector3(pos), DataTreatments.StringToQuaternion(rot),
                DataTreatments.StringToColor(color), text, linkedGroups, liId, panelsId, 0, set, trtType, trtVal, hunger);
            // Growth is not a constructor argument; it is applied after construction.
            worldObject.SetGrowth(grwth);
            return worldObject;
        }
    }
}
