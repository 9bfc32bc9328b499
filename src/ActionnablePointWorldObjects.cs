/*
 * Shows a pointer prefab at or above each registered game object while this actionable is hovered,
 * and destroys the pointers on hover-out. Each pointer is placed where a downward raycast from 25
 * units above the object hits, ignoring the common ignored and water layers. When the ray hits
 * nothing, the pointer sits 5 units above the object. Spawned pointers are kept in _activePointers
 * so they can all be destroyed together.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionnablePointWorldObjects : Actionnable
    {
        List<GameObject> _gameObjectsToPointAt = new List<GameObject>();
        GameObject _pointerObject;
        List<GameObject> _activePointers = new List<GameObject>();
        public int _ignoredLayerMasks;


        private void Start()
        {
            // Inverting the named layers' mask lets the raycast hit every other layer.
            _ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
        }

        public void Add(GameObject go)
        {
            _gameObjectsToPointAt.Add(go);
            if (_hovering)
                ShowPointerOnWorldObject(go);
        }

        public void Clear()
        {
            // Pointers exist only during a hover, so they are destroyed only then, before the list
            // is emptied.
            if (_hovering)
            {
                DestroyPointersOnWorldObjects();
            }
            _gameObjectsToPointAt.Clear();
        }

        /// <summary>
        /// base.OnHover is not called; _hovering is set after the pointers are spawned.
        /// </summary>
        public override void OnHover()
        {
            ShowPointerOnWorldObjects();
            _hovering = true;
        }

        public override void OnHoverOut()
        {
            DestroyPointersOnWorldObjects();
            _hovering = false;
        }

        public void SetPointerGameObject(GameObject pointer)
        {
            _pointerObject = pointer;
        }

        void ShowPointerOnWorldObjects()
        {
            foreach (var go in _gameObjectsToPointAt)
            {
                ShowPointerOnWorldObject(go);
            }
        }

        void ShowPointerOnWorldObject(GameObject go)
        {
            if (go == null)
                return;

            Vector3 goPos = go.transform.position;
            // The ray starts 25 units up and reaches 100 units, so it covers 75 units below the
            // object; for an object at y=10 it runs from 35 down to -65.
            Ray myRay = new Ray(goPos + new Vector3(0, 25, 0), Vector3.up * -1);
            RaycastHit hit;
            if (Physics.Raycast(myRay, out hit, 100, _ignoredLayerMasks))
            {
                // _pointerObject must have been set through SetPointerGameObject before any hover.
                _activePointers.Add(Instantiate(_pointerObject, hit.point, quaternion.identity));
            }
            else
            {
                _activePointers.Add(Instantiate(_pointerObject, goPos + new Vector3(0, 5, 0), quaternion.identity));
            }
        }

        public void DestroyPointersOnWorldObjects()
        {
            foreach (GameObject go in _activePointers)
            {
                Destroy(go);
            }
            // The list is emptied so a later hover-out does not destroy the same objects again.
            _activePointers.Clear();
        }
    }

}
