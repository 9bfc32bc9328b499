/*
 * Raises the parent GrowthProxy's growth every two seconds while the machine is powered and has at
 * least one linked group set. Growth reaches 100 after timeToGrow minutes and holds there, and the
 * growing status is passed to the base class for visuals.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGrowerIfLinkedGroup : MachineGrowerBase
    {
        [Tooltip("Time to grow, In minutes")]
        // in minutes
        public float timeToGrow; 
        
        private float _updateEvery = 2;
        private bool _hasEnergy;
        private float _increaseRate;
        private GrowthProxy _growthProxy;
        private LinkedGroupsProxy _lgProxy;

        private void Start()
        {
            // Growth per tick; e.g. timeToGrow 10 gives 600 seconds / 2 = 300 ticks, about 0.333
            // per tick.
            _increaseRate = 100 / (timeToGrow *60 / _updateEvery);
            _growthProxy = GetComponentInParent<GrowthProxy>();
            _lgProxy = GetComponentInParent<LinkedGroupsProxy>();
            StartCoroutine(UpdateGrowth(_updateEvery));
        }

        public void SetHasEnergy(bool hasEnergy)
        {
            _hasEnergy = hasEnergy;
        }

        IEnumerator UpdateGrowth(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (_hasEnergy)
                {
                    if (_growthProxy.GetGrowth() < 100)
                    {
                        if (_lgProxy.GetLinkedGroups().Count > 0)
                        {
                            _growthProxy.SetGrowth(_growthProxy.GetGrowth() + _increaseRate);
                            SetInteractiveStatus(true);
                        }
                        else
                        {
                            SetInteractiveStatus(false);
                        }
                    }
                    else
                    {
                        // Once growth reaches or passes 100, it is set back to exactly 100.
                        SetInteractiveStatus(false);
                        _growthProxy.SetGrowth(100);
                    }
                }
                else
                {
                    SetInteractiveStatus(false);
                }

                yield return wait;
            }
        }
    }
}
