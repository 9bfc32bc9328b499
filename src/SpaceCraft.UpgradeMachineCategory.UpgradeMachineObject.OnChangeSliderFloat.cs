/*
 * Callback type with no parameters; it carries no value.
 */
namespace SpaceCraft
{
    public delegate void OnChangeSliderFloat();
}
