/*
 * Save form of a procedural instance, with position, rotation and world object id lists stored as
 * strings. The public constructor stamps the current generator version from GameConfig, so each
 * record carries the version it was made with.
 */
using System;

namespace SpaceCraft
{
    [Serializable]
    public class JsonableProceduralInstance
    {
        public int owner;
        public int index;
        public int seed;
        public string pos;
        public string rot;
        public string woIdsGenerated;
        public bool wrecksWOGenerated;
        public string woIdsDropped;
        public int version;

        /// <summary>
        /// The only public way to build one is the full constructor.
        /// </summary>
        private JsonableProceduralInstance()
        {
        }

        public JsonableProceduralInstance(int owner, int index, int seed, bool wrecksWOGenerated, string woIdsGenerated, string woIdsDropped, string pos, string rot)
        {
            this.owner = owner;
            this.index = index;
            this.seed = seed;
            this.wrecksWOGenerated = wrecksWOGenerated;
            this.woIdsGenerated = woIdsGenerated;
            this.woIdsDropped = woIdsDropped;
            this.pos = pos;
            this.rot = rot;
            // The version is not a parameter; it is read from GameConfig at construction.
            version = GameConfig.proceduralGeneratorsVersion;
        }
    }
}
