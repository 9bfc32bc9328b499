using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

namespace SpaceCraft
{
    // Only to give a difficulty to an instance that is newlty placed in world, instance already place (from ProceduralInstancesHandler) will inherit this from ProceduralInstancesHandler
    public class ProceduralSceneInstance : MonoBehaviour
    {
        [SerializeField] int _difficultyLevel = 0;
        /// <summary>
        /// Polls every frame until world data is loaded and the handler exists. Requires a
        /// WorldObjectAssociated component on this object.
        /// </summary>
        IEnumerator Start()
        {
            while (WorldObjectsHandler.Instance == null || WorldObjectsHandler.Instance.GetHasLoadedData() == false || ProceduralInstancesHandler.Instance == null)
            {
                yield return null;
            }

            ProceduralInstancesHandler.Instance.LoadInstanceFromScene(GetComponent<WorldObjectAssociated>().GetWorldObject().GetId(), transform.position, transform.rotation, _difficultyLevel);
        }
    }
}
