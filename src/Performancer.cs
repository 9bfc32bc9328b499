/*
 * Base class for objects that PerformancersManager checks periodically. It registers on enable,
 * unregisters on destroy, and subclasses override CheckPerformancerConditions.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class Performancer : MonoBehaviour
    {
        /// <summary>
        /// The field is static, so one assignment through any instance serves every subclass.
        /// </summary>
        protected static PlayerMainController playerMainController;

        private void OnEnable()
        {
            // Runs on every enable; the manager ignores duplicates.
            Managers.GetManager<PerformancersManager>().RegisterPerformancer(this);
        }
        public void SetPlayerMainController(PlayerMainController _playerMainController)
        {
            playerMainController = _playerMainController;
        }
        public virtual void CheckPerformancerConditions()
        {
        }

        private void OnDestroy()
        {
            if (Managers.GetManager<PerformancersManager>() != null)
            {
                Managers.GetManager<PerformancersManager>().RemovePerformancer(this);
            }
        }
    }
}
