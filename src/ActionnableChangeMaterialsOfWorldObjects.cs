/*
 * Swaps the materials of a list of game objects to a single material while this actionable is
 * hovered, and restores them on hover-out. The swap goes through a ReplaceAllMaterials component
 * added to each object on demand. Add, Remove and Clear keep the shown materials in line with
 * _hovering, so objects changed during a hover are updated at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionnableChangeMaterialsOfWorldObjects : Actionnable
    {
        List<GameObject> _gameObjectsToChange = new List<GameObject>();
        [SerializeField] Material _materialToReplace;
        
        public void Add(GameObject go)
        {
            _gameObjectsToChange.Add(go);
            if(_hovering)
                ChangeGameObjectMaterial(go);
        }
        
        public void Remove(GameObject go)
        {
            // Restores only if the object was actually in the list and is currently shown with the
            // swapped material.
            if (_gameObjectsToChange.Remove(go) && _hovering)
            {
                ResetGameObjectsMaterial(go);
            }
        }

        public void Clear()
        {
            // Restores before emptying the list, so tracked objects do not keep the swapped
            // material.
            if(_hovering)
                ResetGameObjectsMaterial();
            _gameObjectsToChange.Clear();
        }

        /// <summary>
        /// base.OnHover is not called; _hovering is set here after the materials change.
        /// </summary>
        public override void OnHover()
        {
            ChangeGameObjectsMaterial();
            _hovering = true;
        }

        public override void OnHoverOut()
        {
            ResetGameObjectsMaterial();
            _hovering = false;
        }

        public void SetMaterialWhenHovering(Material material)
        {
            _materialToReplace = material;
        }

        //override new material to item prefab
        void ChangeGameObjectsMaterial()
        {
            foreach (GameObject go in _gameObjectsToChange)
            {
                ChangeGameObjectMaterial(go);
            }
        }

        void ChangeGameObjectMaterial(GameObject go)
        {
            if (go == null)
                return;

            ReplaceAllMaterials replaceAllMaterials = go.GetComponent<ReplaceAllMaterials>();
            // The component is added the first time only and reused on later swaps.
            if (replaceAllMaterials == null)
                replaceAllMaterials = go.AddComponent<ReplaceAllMaterials>();

            replaceAllMaterials.SetMaterialOnAllChildren(_materialToReplace);
        }

        //find all gO with material and reset initial one.
        void ResetGameObjectsMaterial()
        {
            foreach (GameObject go in _gameObjectsToChange)
            {
                ResetGameObjectsMaterial(go);
            }
        }

        public void ResetGameObjectsMaterial(GameObject go)
        {
            if (go == null)
                return;

            // An object that was never swapped has no component, so there is nothing to restore.
            if (go.GetComponent<ReplaceAllMaterials>() == null)
                return;

            go.GetComponent<ReplaceAllMaterials>().ResetMaterialsToOriginal();
        }

        void OnDestroy()
        {
            if (_hovering)
            {
                // Skipped during scene unload, so unloading objects are not touched.
                if (gameObject.scene.isLoaded)
                    ResetGameObjectsMaterial();
            }
        }
    }
}
