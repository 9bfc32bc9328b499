/*
 * Shakes the child camera by nudging its local position each frame while shaking is on, letting
 * the magnitude decay until it reaches zero and the camera snaps back to its starting spot. The
 * starting magnitude is scaled by the shake sensitivity option, and a trigger tagged to stop
 * shaking ends it early.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerCameraShake : MonoBehaviour
    {
        private float shakeValue;
        private bool previousWasPositiv;

        private Camera camera;
        private Vector3 originalCamPosition;

        private bool isShaking;
        private float decreaseValue;

        private float shakeSensitivity;

        void Start()
        {
            camera = GetComponentInChildren<Camera>();
            if (camera == null)
            {
                // Without a camera the component disables itself, so Update never runs.
                enabled = false;
                return;
            }
            originalCamPosition = camera.transform.localPosition;

            SetShakeSensitivity(GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().shakeSensitivity);
        }

        void Update()
        {
            if (isShaking)
            {
                previousWasPositiv = !previousWasPositiv;

                Vector3 camPosition = camera.transform.localPosition;
                // Offsets are added to the current position, not the start, and flip sign every
                // frame, so the camera swings back and forth.
                float newValue = Random.Range(0f, shakeValue);
                float newValue2 = Random.Range(0f, shakeValue);
                if (!previousWasPositiv)
                    newValue *= -1;
                if (!previousWasPositiv)
                    newValue2 *= -1;

                camera.transform.localPosition = new Vector3(camPosition.x + newValue, camPosition.y + newValue2, camPosition.z);

                // The integer overload returns 0 to 9, so only 9 passes: about one frame in ten
                // snaps back to the start.
                if (Random.Range(0, 10) > 8)
                {
                    camera.transform.localPosition = originalCamPosition;
                }

                if (decreaseValue > 0 && shakeValue > 0)
                {
                    // Decay is per second: a magnitude of 0.2 with a decrease of 0.1 lasts about 2
                    // s, and a decrease of 0 keeps shaking until it is turned off.
                    shakeValue -= decreaseValue * Time.deltaTime;
                }

                if (shakeValue <= 0)
                {
                    isShaking = false;
                    camera.transform.localPosition = originalCamPosition;
                }
            }
        }

        public void SetShaking(bool _isShaking)
        {
            // Leaves the magnitude untouched, so turning shaking on after it has decayed to zero
            // stops it again on the next Update.
            isShaking = _isShaking;
        }
        public void SetShaking(bool _isShaking, float _shakeValue, float _decreaseValue)
        {
            isShaking = _isShaking;
            this.shakeValue = _shakeValue * shakeSensitivity;
            this.decreaseValue = _decreaseValue;
        }
        public void SetShakeSensitivity(float _sensitivity)
        {
            shakeSensitivity = _sensitivity;
        }
        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<HomemadeTag>() != null)
            {
                if (other.GetComponent<HomemadeTag>().GetHomemadeTag() == DataConfig.HomemadeTag.StopCameraShaking)
                {
                    isShaking = false;
                    // Back to where the shake started; Start may have found no camera.
                    if (camera != null)
                        camera.transform.localPosition = originalCamPosition;
                }
            }
        }
    }
}
