/*
 * Shows one child GameObject out of a list, chosen by the integer setting of a SettingProxy in a
 * parent, and switches it each time the setting changes. Without a proxy it does nothing further,
 * and GetStateIndex and SetStateIndex would then throw.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectMultipleStates : MonoBehaviour
    {
        public List<GameObject> states;
        private SettingProxy _proxy;

        private void Start()
        {
            _proxy = GetComponentInParent<SettingProxy>();
            if (_proxy == null)
            {
                return;
            }
            _proxy.OnSettingUpdate += (setSetting) =>
            {
                UpdateWorldObjectState();
            };
            UpdateWorldObjectState();
            // to avoid multiple objects to be grabbed and then moved at the same time
            ActionGrabable actionGrabable = GetComponent<ActionGrabable>();
            if (actionGrabable != null)
            {
                Destroy(actionGrabable);
            }
        }

        public int GetStateIndex()
        {
            return _proxy.GetSetting();
        }
        
        public void SetStateIndex(int _stateIndex)
        {
            _proxy.SetSetting(_stateIndex);
        }

        private void UpdateWorldObjectState()
        {
            // The index is capped at the last state, so setting 5 with 3 states shows index 2. A
            // negative setting, or an empty list (which gives -1), shows nothing.
            int currentState = math.min(GetStateIndex(), states.Count - 1);
            foreach (var state in states)
            {
                state.SetActive(states.IndexOf(state) == currentState);
            }
        }
    }
}
