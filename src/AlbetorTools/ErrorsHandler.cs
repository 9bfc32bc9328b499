/*
 * Logs the message as a Unity error prefixed "Critical error: ", then returns.
 */
using UnityEngine;

namespace AlbetorTools
{
    public static class ErrorsHandler
    {
        public static void CriticalError(string message)
        {
            Debug.LogError("Critical error: " + message);
        }
    }
}
