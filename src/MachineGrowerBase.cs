/*
 * Tracks whether the machine is growing and mirrors each change to an optional
 * MachineGrowerInteractive on the same object; Awake pushes the off state once, so the visuals
 * start hidden.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class MachineGrowerBase : MonoBehaviour
    {
        private MachineGrowerInteractive _machineGrowerInteractive;
        private bool _isGrowingStatus;
        
        public void Awake()
        {
            _machineGrowerInteractive = GetComponent<MachineGrowerInteractive>();
            SetInteractiveStatus(false, true);
        }

        protected void SetInteractiveStatus(bool isGrowing, bool firstInit=false)
        {
            // Only changes are forwarded, except for the first call from Awake, which forces the
            // initial state.
            if (!firstInit && isGrowing == _isGrowingStatus)
            {
                // Don't update if the value hasn't changed not first init
                return;
            }
            if (_machineGrowerInteractive != null)
            {
                if (_machineGrowerInteractive != null)
                {
                    _machineGrowerInteractive.SetGrowingStatus(isGrowing);
                }
            }

            _isGrowingStatus = isGrowing;
        }
    }
}
