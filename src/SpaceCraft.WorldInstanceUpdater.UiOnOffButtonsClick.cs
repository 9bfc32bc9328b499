/*
 * Callback type for an on/off button click, receiving the on state.
 */
namespace SpaceCraft
{
    public delegate void UiOnOffButtonsClick(bool _isOn);
}
