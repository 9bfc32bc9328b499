/*
 * Callback type taking the WorldObject concerned and a notification flag that defaults to true.
 */
namespace SpaceCraft
{
    public delegate void Grabed(WorldObject _worldObject, bool _showNotification = true);
}
