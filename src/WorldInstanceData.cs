namespace SpaceCraft
{
    /// <summary>
    /// The world instance that is open: its seed names the instance.
    /// </summary>
    public class WorldInstanceData
    {
        public int seed;

        public int GetSeed()
        {
            return seed;
        }
    }
}
