/*
 * Callback type that receives the index of the selection as an int.
 */
namespace SpaceCraft
{
    public delegate void OnChangeSelection(int indexOfSelection);
}
