// Stand-in for UnityEditor.Events.UnityEventTools: the editor's way of saving a listener, with its argument if any, as the inspector binds it.
using UnityEngine.Events;
namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => unityEvent.AddPersistentListener(call, null);
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => unityEvent.AddPersistentListener(call, argument);
    }
}
