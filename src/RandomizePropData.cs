using UnityEngine;
using Unity.Mathematics;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    [ExecuteInEditMode]
    public class RandomizePropData : MonoBehaviour
    {
        public bool networkObjects; // if true, will instantiate and spawn the object on the server only. Will keep the same position and quaternion.

        public bool noCountLimited;

        [HideInInspector] 
        public bool ignore = false;
        public RandomizePropData[] ignoreIfGenerated;

        public RandomData[] props;
        [System.Serializable]
        public struct RandomData
        {
            public int chancePourcentage;
            public GameObject prop;
            public bool randomizeRotationY;
        };

        /// <summary>
        /// Rolls 0 to 99 against consecutive chancePourcentage bands. With chances 30 and 50, rolls
        /// 0 to 29 pick the first prop, 30 to 79 the second, and 80 to 99 return null. An ignored
        /// call consumes the flag without advancing the random sequence. A picked prop flags each
        /// ignoreIfGenerated entry to skip its next call.
        /// </summary>
        public static RandomData? RetrieveRandomProp(RandomizePropData randomProp, ref Unity.Mathematics.Random random)
        {
            if (randomProp.ignore)
            {
                randomProp.ignore = false;
                return null;
            }
            // Apply effect in function of ratio
            int propRatio = random.NextInt(0, 100); // Between 0 and 99
            int inc = 0;
            foreach (var instance in randomProp.props)
            {
                if (propRatio >= inc && propRatio < inc + instance.chancePourcentage)
                {
                    foreach (var propToIgnore in randomProp.ignoreIfGenerated)
                    {
                        propToIgnore.ignore = true;
                    }
                    return instance;
                }
                inc += instance.chancePourcentage;
            }

            // If it goes here it doesn't apply an effect and return null
            return null;
        }
    }
}
