/*
 * Moves a flying insect inside its flock controller's area bounds, landing and taking off at
 * random. Start jitters the speed, applies the controller's multipliers and picks a target point.
 * Each Update then works only on every Nth frame, where N comes from the controller's skip count.
 * On those frames the insect steers back toward the target when outside the bounds, otherwise
 * wanders, and moves forward scaled by N to cover the skipped frames. Without a controller the
 * insect just holds one frame of the fly animation.
 */
using UnityEngine;

namespace SpaceCraft
{

    public class FlockChildInsect : FlockChild
    {
        public float rotationSpeed = 1f;

        public float speed;
        public string animIdle = "Idle";
        public string animFly = "Fly";
        public bool shouldLand = true;
        public float displayAnimNormalizedTime;

        [Tooltip("If more than X frames are skipped, stop the animation")]
        public int stopAnimationAfterFrameSkipped = 1;

        private bool _isTurning = false;
        private bool _isOnFloor = false;
        private bool _wasTurning = false;
        private Vector3 _targetInCollider;
        private static LayerMask _ignoredLayerMasks;
        private Animation _animations;
        private float _animationSpeed;

        void Start()
        {
            base.Start();

            if (flockController == null)
            {
                Animation anim = GetComponentInChildren<Animation>();
                if (anim == null)
                    return;

                // Speed 0 freezes the clip at displayAnimNormalizedTime, which gives a static
                // pose.
                anim[animFly].speed = 0;
                anim[animFly].normalizedTime = displayAnimNormalizedTime;
                anim.Play(animFly);
                return;
            }
            _targetInCollider = BoundsHelper.RandomPointInBounds(flockController.GetAreaBounds());
            // Static, so every insect overwrites the same mask; it selects all layers except the
            // common ignored ones.
            _ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
            var percent = UnityEngine.Random.Range(0f, 33f);

            // Adds or subtracts up to 33 percent: speed 2 with percent 20 becomes 2.4 or 1.6.
            speed += UnityEngine.Random.Range(0f, 1f) >= 0.5f ? ((speed * percent) / 100) : (((speed * percent) / 100) * -1);
            _animations = GetComponentInChildren<Animation>();
            // Animation speed follows the jittered speed before the controller multiplier is
            // applied.
            _animationSpeed = speed * 2;
            SetAnimationSpeed();

            speed *= flockController.GetSpeedMultiplier();
            rotationSpeed *= flockController.GetRotationSpeedMultiplier();
            SetInitialValues();
        }

        private void OnEnable()
        {
            SetAnimationSpeed();
        }

        private void Update()
        {
            UpdatePosition();
        }

        private void SetInitialValues()
        {
            transform.rotation = Random.rotation;
            if (_animations != null)
            {
                _animations.Play(animFly);
            }
        }

        private void SetAnimationSpeed()
        {
            if (_animations != null)
            {
                _animations[animFly].speed = _animationSpeed;
                if (shouldLand)
                {
                    _animations[animIdle].speed = _animationSpeed;
                }
            }
        }

        public void UpdatePosition()
        {

            if (flockController == null || !flockController.GetShoudUpdateFlockChildren())
            {
                if (_animations != null)
                {
                    _animations.enabled = false;
                }
                return;
            }


            // A skip count of 2 gives frames 3, so the rest of the update runs only when
            // frameCount is a multiple of 3.
            var frames = flockController.GetFramesToSkip() + 1;

            if (_animations != null)
            {
                // With the default threshold of 1, any frame skipping stops the animation.
                _animations.enabled = frames <= stopAnimationAfterFrameSkipped;
            }

            if (Time.frameCount % frames != 0)
                return;

            _isTurning = !flockController.GetAreaBounds().Contains(base.transform.position);
            float rotationSpeedY = _isTurning ? rotationSpeed * 6f : rotationSpeed;

            // A new target is chosen each time the insect re-enters the bounds, so the next exit
            // steers it somewhere else.
            if (!_isTurning && _wasTurning)
            {
                _targetInCollider = BoundsHelper.RandomPointInBounds(flockController.GetAreaBounds());
            }
            _wasTurning = _isTurning;

            // Landing is tried only when no frames are skipped, on 10 percent of updates, by
            // casting 0.25 units straight down; hitting a player ends this update without moving.
            if (shouldLand && !_isOnFloor && frames == 1 && RandomPercentChance(10f))
            {
                Vector3 rayOrigin = base.gameObject.transform.position;
                Vector3 rayDirection = Vector3.up * -1;
                var ray = new Ray(rayOrigin, rayDirection);
                if (Physics.Raycast(ray, out RaycastHit hit, 0.25f, _ignoredLayerMasks))
                {
                    if (hit.collider.GetComponentInParent<PlayerMainController>() != null)
                        return;

                    base.gameObject.transform.position = hit.point;
                    var randomYRotation = Random.value * 360f;
                    Quaternion newYRotation = Quaternion.Euler(0.0f, 0.0f, randomYRotation);
                    // The 90 degree X turn makes the insect's up axis follow the hit normal, and
                    // the Z angle spins it randomly about that normal.
                    Quaternion newSurfaceRotation = Quaternion.LookRotation(hit.normal) * (newYRotation * Quaternion.Euler(90f, 0f, 0f));
                    base.gameObject.transform.rotation = newSurfaceRotation;
                    _isOnFloor = true;

                    if (_animations != null)
                    {
                        _animations.Play(animIdle);
                    }
                }
            }
            else if (_isOnFloor && RandomPercentChance(0.5f))
            {
                _isOnFloor = false;
                if (_animations != null)
                {
                    _animations.Play(animFly);
                }
            }

            if (!_isOnFloor)
            {
                if (_isTurning)
                {
                    base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(_targetInCollider - base.transform.position), rotationSpeedY * frames * Time.deltaTime);
                }
                else if (RandomPercentChance(30f))
                {
                    // The Vector2 widens with z set to 0, giving a random look direction in the
                    // world XY plane.
                    base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(UnityEngine.Random.insideUnitCircle * 5), rotationSpeedY * 1.5f * frames * Time.deltaTime);
                }
                base.transform.Translate(0, 0, Time.deltaTime * speed * frames);
            }
        }
    }
}
