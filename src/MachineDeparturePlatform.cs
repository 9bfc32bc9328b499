using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The platform the player uses to leave: it opens its window on its own inventory, and starts the chosen ending: the
    /// windows close and that ending's sequence object comes alive.
    /// </summary>
    public class MachineDeparturePlatform : Actionnable
    {
        public enum EndingType { Sentinel, Riley, Wardens }

        [Tooltip("One sequence per ending, in EndingType order")]
        public List<GameObject> endingSequences;

        public override void OnAction()
        {
            UiWindowDeparturePlatform window = (UiWindowDeparturePlatform)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.DeparturePlatform);
            window.SetInventoryDeparturePlatform(GetComponentInParent<InventoryAssociated>(), this);
        }

        public void StartEndingSequence(EndingType endingType)
        {
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
            endingSequences[(int)endingType].SetActive(true);
        }
    }
}
