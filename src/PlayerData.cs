/*
 * Holds a player's name as a plain value.
 */
namespace SpaceCraft
{
    public struct PlayerData
    {
        public string name;
    }
}
