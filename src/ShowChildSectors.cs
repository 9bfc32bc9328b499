using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // A script to help setting up sectors system to have less references to set in editor, and also serves as a "inspector"
    // Only loading one scene at a time, no container for sectors
    // Each scene will create the container, so spawning multiple scene hierarchy is easier
    public class ShowChildSectors : MonoBehaviour
    {
        public List<Sector> sectorsInChildren;

        /// <summary>
        /// Includes inactive children.
        /// </summary>
        private void SetSectorsInChildren()
        {
            sectorsInChildren = new List<Sector>(GetComponentsInChildren<Sector>(true));
        }
 
        public void SetSectorsForThisScene()
        {
            // Falls back to the root object named after this scene when the list is empty or this
            // object is a scene container.
            if (sectorsInChildren.Count == 0 || this.gameObject.name.Contains("SceneContainer"))
            {
                GameObject go = GameObject.Find(this.gameObject.scene.name);
                if (go == null)
                {
                    // If no object matches the scene name, the current list is kept.
                    return;
                }
                // Inactive sectors are included here too.
                sectorsInChildren = new List<Sector>(go.GetComponentsInChildren<Sector>(true));
            }
        }

        public List<Sector> GetSectorsForThisScene()
        {
            return sectorsInChildren;
        }
    }
}
