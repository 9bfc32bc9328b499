/*
 * Locks and hides the cursor, or unlocks it and shows it only when no controller is in use.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class CursorStateManager
    {
        public static void SetLockCursorStatus(bool isLocked)
        {
            Cursor.lockState = isLocked ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !GamepadConfig.Instance.GetIsUsingController() && !isLocked;
        }
    }
}
