/*
 * Updates the multitool's screen: the illustration for the current state, the navigation arrows,
 * and a light indicator that is hidden at start.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SpaceCraft
{
    public class MultiToolScreen : MonoBehaviour
    {
        public Image imageContainer;
        public Sprite illustrationDefault, illustrationBuild, illustrationLight, illustrationDeconstruct;
        public GameObject arrowLeft, arrowRight;
        public GameObject lightContainer;

        void Start()
        {
            lightContainer.SetActive(false);
        }
        public void SetState(DataConfig.MultiToolState _state)
        {
            SetImage(_state);
        }

        private void SetImage(DataConfig.MultiToolState _state)
        {
            // Only Build and Deconstruct have their own sprite; every other state shows
            // illustrationDefault.
            if (_state == DataConfig.MultiToolState.Build)
            {
                imageContainer.sprite = illustrationBuild;
                return;
            }
            if (_state == DataConfig.MultiToolState.Deconstruct)
            {
                imageContainer.sprite = illustrationDeconstruct;
                return;
            }
            imageContainer.sprite = illustrationDefault;
        }

        public void ShowOrHideArrows(int numberOfStatesEnabled)
        {
            // The arrows appear only when there is more than one state to switch between.
            arrowLeft.SetActive(numberOfStatesEnabled > 1);
            arrowRight.SetActive(numberOfStatesEnabled > 1);
        }

        public void ShowLight(bool _isOn)
        {
            lightContainer.SetActive(_isOn);
        }
    }
}
