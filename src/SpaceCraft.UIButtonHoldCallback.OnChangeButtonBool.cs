/*
 * Callback type with no parameters and no return value.
 */
namespace SpaceCraft
{
    public delegate void OnChangeButtonBool();
}
