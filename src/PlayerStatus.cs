/*
 * Runs death and respawn as a coroutine that spans several frames. A real death flags the player
 * as dying, plays the sound, applies the consequences and waits. A plain respawn only moves the
 * player. The respawn point comes from the caller, otherwise from the last breathing place,
 * otherwise from any livable place.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Death and respawn of the player. A real death applies the game's dying consequences (items
    /// dropped in a canister of canisterGroupData, ...) and blocks the player for dyingTime; the
    /// player then comes back where they last breathed, or at the first livable place.
    /// </summary>
    public class PlayerStatus : MonoBehaviour
    {
        public GroupData canisterGroupData;
        public float dyingTime = 3f;

        private GameObject _lastBreathingPosition;

        /// <summary>
        /// Takes the first tagged livable object that the unsorted search returns, so with several
        /// of them the pick is not fixed. With none, it returns Vector3.zero.
        /// </summary>
        public static Vector3 GetFirstLivablePosition()
        {
            foreach (HomemadeTag homemadeTag in FindObjectsByType<HomemadeTag>(FindObjectsSortMode.None))
            {
                if (homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsInsideLivable)
                {
                    return homemadeTag.transform.position;
                }
            }
            return Vector3.zero;
        }

        public void SetLastBreathingPosition(GameObject breathingPosition)
        {
            _lastBreathingPosition = breathingPosition;
        }

        /// <summary>
        /// With isDying false, the given status is used only for the message. With isDying true,
        /// the consequences replace it.
        /// </summary>
        public void DieAndRespawn(bool isDying, DyingConsequencesHandler.Status status, Vector3 respawnPosition = default)
        {
            StartCoroutine(DieAndRespawnCoroutine(isDying, status, respawnPosition));
        }

        private IEnumerator DieAndRespawnCoroutine(bool isDying, DyingConsequencesHandler.Status status, Vector3 respawnPosition)
        {
            PlayerMainController playerMainController = GetComponent<PlayerMainController>();
            if (isDying)
            {
                GetComponent<PlayerCanAct>().SetIsDying(true);
                GetComponent<PlayerAudio>().PlayDie();
                status = DyingConsequencesHandler.HandleDyingConsequences(playerMainController, GroupsHandler.GetGroupViaId(canisterGroupData.id));
                // On Quit the coroutine ends here, before the wait and the respawn, and the player
                // stays flagged as dying.
                if (status == DyingConsequencesHandler.Status.Quit)
                {
                    yield break;
                }
                yield return new WaitForSeconds(dyingTime);
            }

            // Vector3.zero is the default value, so a respawn asked for exactly at the origin
            // counts as no position given.
            if (respawnPosition == default)
            {
                respawnPosition = _lastBreathingPosition != null ? _lastBreathingPosition.transform.position : GetFirstLivablePosition();
            }
            // The player keeps its current rotation.
            playerMainController.SetPlayerPlacement(respawnPosition, transform.rotation);
            GetComponent<PlayerCanAct>().SetIsDying(false);
            if (status != DyingConsequencesHandler.Status.None)
            {
                // The text key is built from the enum name: a status named X gives "UI_Dying_X".
                // None shows no text.
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Dying_" + status, 5);
            }
        }
    }
}
