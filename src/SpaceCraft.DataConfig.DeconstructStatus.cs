/*
 * Results of a deconstruct check: allowed, something inside, or inventory not empty.
 */
namespace SpaceCraft
{
    public enum DeconstructStatus
    {
        Ok,
        SomethingInside,
        InventoryNotEmpty
    }
}
