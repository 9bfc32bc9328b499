/*
 * Opens the persistent data folder when OnPressF1 is invoked.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class IntroPressKeys : MonoBehaviour
    {
        void OnPressF1()
        {
            Application.OpenURL(Application.persistentDataPath);
        }
    }
}
