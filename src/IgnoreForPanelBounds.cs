/*
 * Declares an empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour of
 * its own.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class IgnoreForPanelBounds : MonoBehaviour {}
}
