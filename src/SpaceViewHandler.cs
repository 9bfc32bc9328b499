using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Drives a space view panel. Start caches the child camera and planet changer, colours the
    /// planet from the current terraformation value, and hides the panel. SetVisibiltity then shows
    /// or hides it. On show, it fills the panel with randomly rotated rocket icons and applies the
    /// field of view and rotation toggle.
    /// </summary>
    public class SpaceViewHandler : MonoBehaviour
    {
        public GameObject mainContainer;
        public GameObject rocketIconTemplate;
        public GameObject rocketIconsContainer;
        public Turn_Move planetRotation;

        private Camera _spaceCamera;
        private IntroChangePlanet _planetChanger;

        private void Start()
        {
            _spaceCamera = GetComponentInChildren<Camera>();
            _planetChanger = GetComponentInChildren<IntroChangePlanet>();
            SetPlanetChangeColors();
            mainContainer.SetActive(false);
        }

        public void SetVisibiltity(bool show, int rocketNumber = 0, int fov = 75, bool isPlanetRotating = true)
        {
            mainContainer.SetActive(show);
            // Old icons are cleared on both show and hide, so icons never pile up across calls.
            GameObjects.DestroyAllChildren(rocketIconsContainer, false);
            if (!show)
            {
                return;
            }

            // The template is kept inactive and only its clones are switched on, so the template
            // itself never appears among the icons.
            rocketIconTemplate.SetActive(false);
            for (int i = 0; i < rocketNumber; i++)
            {
                GameObject rocketIcon = Instantiate(rocketIconTemplate, rocketIconsContainer.transform);
                rocketIcon.SetActive(true);
                rocketIcon.transform.rotation = UnityEngine.Random.rotation;
                rocketIcon.transform.localPosition = new Vector3(0f, 0f, 0f);

                // The check runs after instantiating, so indices 0 through 1001 are created, which
                // caps the count at 1002 icons.
                if (i > 1000)
                {
                    break;
                }
            }
            // Field of view and rotation are applied only when showing; hiding leaves the previous
            // values in place.
            _spaceCamera.fieldOfView = fov;
            planetRotation.enabled = isPlanetRotating;
        }

        public void RotatePlanet(int rotationVector)
        {
            // The same angle in degrees is applied around all three world axes.
            _planetChanger.gameObject.transform.Rotate(rotationVector, rotationVector, rotationVector, Space.World);
        }

        private void SetPlanetChangeColors()
        {
            var worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            // Colouring is skipped when either the planet changer or the world units manager is
            // missing.
            if ((_planetChanger != null) && (worldUnitsHandler != null))
            {
                _planetChanger.SetColors(worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue());
            }
        }
    }
}
