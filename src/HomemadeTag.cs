using UnityEngine;

namespace SpaceCraft
{
    // It is a simple class that create a "tag" system to identify agents and removed the slow Tag calls in the code
    public class HomemadeTag : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector and returned unchanged by GetHomemadeTag.
        /// </summary>
        public DataConfig.HomemadeTag homemadeTag;

        public DataConfig.HomemadeTag GetHomemadeTag()
        {
            return homemadeTag;
        }
    }
}
