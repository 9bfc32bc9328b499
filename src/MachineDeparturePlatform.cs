using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Starts the chosen ending: the windows close and that ending's sequence object comes alive.
    /// </summary>
    public class MachineDeparturePlatform : MonoBehaviour
    {
        public enum EndingType { Sentinel, Riley, Wardens }

        [Tooltip("One sequence per ending, in EndingType order")]
        public List<GameObject> endingSequences;

        public void StartEndingSequence(EndingType endingType)
        {
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
            endingSequences[(int)endingType].SetActive(true);
        }
    }
}
