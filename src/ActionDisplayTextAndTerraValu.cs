/*
 * While hovered, shows a localized label 3 units along the player's aim ray, passing the player
 * camera, optionally followed by a terraform stage value; hover-out and destroy hide it.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionDisplayTextAndTerraValu : Actionnable
    {
        public string localizedStringId;

        [Tooltip("If set, display ' : XXXX uPa' after the text. Can be null")]
        public TerraformStage terraStage;

        /// <summary>
        /// Static, so all instances share one displayer, player and camera, filled by the first
        /// InitIfNeeded call.
        /// </summary>
        static TextWorldDisplayer textWorldDisplayer;
        static PlayerMainController playerSource;
        static GameObject cameraGameObject;

        private void InitIfNeeded()
        {
            // Initialisation is keyed on playerSource alone; once it is set nothing is resolved
            // again.
            if (playerSource == null)
            {
                playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                textWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer();
                cameraGameObject = playerSource.gameObject.GetComponentInChildren<Camera>().gameObject;
            }
        }

        public override void OnHover()
        {
            InitIfNeeded();

            string finalString = Localization.GetLocalizedString(localizedStringId);

            if (terraStage != null)
            {
                string displayString = Managers.GetManager<WorldUnitsHandler>().GetDisplayStringUnitForTerraStage(terraStage);
                // A label with a stage becomes "label : value", the value formatted by
                // WorldUnitsHandler.
                finalString += " : " + displayString;
            }

            textWorldDisplayer.ShowTo(finalString, playerSource.GetAimController().GetAimRay().GetPoint(3), cameraGameObject);
        }

        public override void OnHoverOut()
        {
            textWorldDisplayer.Hide();
        }

        private void OnDestroy()
        {
            if (textWorldDisplayer != null)
            {
                textWorldDisplayer.Hide();
            }
        }
    }
}
