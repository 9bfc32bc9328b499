/*
 * Names the animations that can be requested: None and Pet.
 */
namespace SpaceCraft
{
    public enum AnimationId { None, Pet }
}
