/*
 * On Awake, sets the save file name from the inspector and recreates world units from a freshly
 * constructed JsonableWorldState.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class TrailerCleanVar : MonoBehaviour
    {
        public string saveFileName;

        void Awake()
        {

            Managers.GetManager<SavedDataHandler>().SetSaveFileName(saveFileName);
            JsonableWorldState jsonWorldState = new JsonableWorldState();
            Managers.GetManager<WorldUnitsHandler>().CreateAndSetUnits(jsonWorldState);
        }

    }
}
