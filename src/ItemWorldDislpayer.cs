namespace SpaceCraft
{
    /// <summary>
    /// The name of an aimed item, shown at the item and facing the one who looks at it.
    /// </summary>
    public class ItemWorldDislpayer : TextWorldDisplayer
    {
    }
}
