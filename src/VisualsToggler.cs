/*
 * Shows or hides view overlays: listed UI objects, machine beacons, world text, the local player's
 * body model and player name tags. Start resets the static hide flags and subscribes to player
 * start so that the body object is found and each new player gets the current name visibility.
 */
using Unity.Netcode;
using UnityEngine;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class VisualsToggler : MonoBehaviour
    {
        public List<GameObject> uisToHide;

        GameObject _handObjectsToHide = null;
        bool _nameVisibility = true;

        void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                // Stays null until the local player has started, and both hand methods use it.
                _handObjectsToHide = Managers.GetManager<PlayersManager>().GetActivePlayerController().transform.Find("Camera/Body").gameObject;
            });
            Managers.GetManager<PlayersManager>().RegisterToPlayerStarted((player) =>
            {
                player.SetNameVisibility(_nameVisibility);
            });
            MachineBeaconUpdater.HideBeacons = false;
            TextWorldDisplayer.HideText = false;
        }

        public bool IsHidden()
        {
            // The world-text flag is set together with the UI, so it reports the hide state.
            return TextWorldDisplayer.HideText;
        }

        public void ToggleUi()
        {
            // The first entry's state decides the new state for all entries, so the list must not
            // be empty.
            SetUi(!uisToHide[0].activeSelf);
        }

        public void ToggleHand()
        {
            SetHand(!_handObjectsToHide.activeSelf);
        }

        public void TogglePlayerNames()
        {
            _nameVisibility = !_nameVisibility;
            foreach (var player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                player.SetNameVisibility(_nameVisibility);
            }
        }

        public void SetUi(bool _show)
        {
            foreach(var ui in uisToHide)
            {
                if(ui != null)
                    ui.SetActive(_show);
            }
            // Beacons and world text are hidden together with the UI objects.
            MachineBeaconUpdater.HideBeacons = !_show;
            TextWorldDisplayer.HideText = !_show;
        }
        public void SetHand(bool _show)
        {
            _handObjectsToHide.SetActive(_show);
        }
    }
}
