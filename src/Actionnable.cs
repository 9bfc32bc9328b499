using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Base of everything the player can aim at and use: hover in/out, action, and the HUD cursor
    /// text. The base calls also play the ActionnableInteractive effects of the same object.
    /// </summary>
    public class Actionnable : MonoBehaviour
    {
        private BaseHudHandler _baseHudHandler;

        /// <summary>
        /// Found on first use, since several subclasses override Start without calling it.
        /// </summary>
        protected BaseHudHandler _hudHandler
        {
            get
            {
                if ((object)_baseHudHandler == null)
                {
                    _baseHudHandler = Managers.GetManager<BaseHudHandler>();
                }
                return _baseHudHandler;
            }
        }

        protected bool _hovering;

        public virtual void Start()
        {
        }

        public virtual void OnAction()
        {
            ActionnableInteractive actionnableInteractive = GetComponent<ActionnableInteractive>();
            if (actionnableInteractive != null)
            {
                actionnableInteractive.OnActionInteractive();
            }
        }

        public virtual void OnHover()
        {
            _hovering = true;
            ActionnableInteractive actionnableInteractive = GetComponent<ActionnableInteractive>();
            if (actionnableInteractive != null)
            {
                actionnableInteractive.OnHoverInteractive();
            }
        }

        public virtual void OnHoverOut()
        {
            _hovering = false;
            ActionnableInteractive actionnableInteractive = GetComponent<ActionnableInteractive>();
            if (actionnableInteractive != null)
            {
                actionnableInteractive.OnHoverOutInteractive();
            }
        }
    }
}
