using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Base of the ghost's placement rules: respected until a subclass says otherwise.
    /// </summary>
    public class BuildConstraint : MonoBehaviour
    {
        protected bool isConstraintRespected = true;

        protected void Start()
        {
        }

        public bool GetIsRespected()
        {
            return isConstraintRespected;
        }
    }
}
