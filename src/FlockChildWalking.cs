/*
 * Moves a ground creature around its flock controller's area bounds. Start jitters the speed,
 * applies the controller's multiplier and drops the creature at a random spot, snapped to the
 * floor by a downward raycast. Each Update then works only on every Nth frame, where N comes from
 * the controller's skip count. On those frames it randomly starts or stops walking, plays idle
 * triggers and snaps back to the floor. When the controller stops updating children, the animator
 * is switched off once and a creature outside the bounds is re-placed. A creature still not on a
 * floor after 20 raycast attempts is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class FlockChildWalking : FlockChild
    {
        public float speed;
        public List<string> animParamIdleAnimations;
        public string animParamWalking;
        public bool canWalk = true;

        [Tooltip("Will raycast and position the object every X frame when walking")]
        public int setOnFloorEveryXFrame;

        private static LayerMask ignoredLayerMasks;
        private Animator animator;
        private bool isOutOfBounds;
        private bool isWalking;
        private int walkedFrames;
        private bool previousStateWasEnabled;
        private Bounds areaBounds;
        private bool wasSetOnFloor;
        private int maxTriesSetOnFloor = 20;
        private int setOnFloorAttempts;

        void Start()
        {
            base.Start();

            animator = GetComponentInChildren<Animator>();

            if (flockController == null)
            {
                // Without a controller the animator shows a frozen pose of the Idle state.
                animator.speed = 0;
                animator.Play("Idle", 0, 0.1f);
                return;
            }

            ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            areaBounds = flockController.GetAreaBounds();
            var percent = UnityEngine.Random.Range(0f, 33f);
            speed += UnityEngine.Random.Range(0f, 1f) >= 0.5f ? ((speed * percent) / 100) : (((speed * percent) / 100) * -1);
            speed *= flockController.GetSpeedMultiplier();
            animator.cullingMode = AnimatorCullingMode.CullCompletely;
            PlaceRandomlyInBounds();
        }

        private void Update()
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (flockController == null)
                return;

            if (!flockController.GetShoudUpdateFlockChildren())
            {
                // Runs once per pause, since previousStateWasEnabled is set again only while
                // updates are active.
                if (previousStateWasEnabled)
                {
                    isWalking = false;
                    animator.enabled = false;
                    animator.SetBool(animParamWalking, false);
                    previousStateWasEnabled = false;
                    if (!areaBounds.Contains(base.transform.position))
                    {
                        PlaceRandomlyInBounds();
                    }
                }
                return;
            }
            previousStateWasEnabled = true;
            var frames = flockController.GetFramesToSkip() + 1;

            if (Time.frameCount % frames != 0)
                return;

            animator.enabled = true;
            isOutOfBounds = !areaBounds.Contains(base.transform.position);
            SetWalkingAndAnimationStatus(frames);
        }

        private void SetWalkingAndAnimationStatus(int _framesSkipped)
        {
            if (!wasSetOnFloor && setOnFloorAttempts >= maxTriesSetOnFloor)
            {
                // Destroys the whole GameObject, not just this component.
                Destroy(base.gameObject);
                return;
            }

            // Retries on 5 percent of updates, starting the ray higher each time.
            if (!wasSetOnFloor && setOnFloorAttempts < maxTriesSetOnFloor && RandomPercentChance(5f))
            {

                SetOnFloor(true, true);
            }

            // Walking starts rarely, on 0.1 percent of updates, and only when fewer than two
            // frames are skipped.
            if (canWalk && !isOutOfBounds && !isWalking && _framesSkipped < 3 && RandomPercentChance(0.1f))
            {
                isWalking = true;
                animator.SetBool(animParamWalking, true);
            }

            if (isWalking && (isOutOfBounds || RandomPercentChance(1f)))
            {
                isWalking = false;
                animator.SetBool(animParamWalking, false);
                SetAnimation(GetRandomIdleAnimation());
                walkedFrames = 0;
                // Stopping snaps back to the floor without random rotation, so the orientation
                // comes from the surface normal alone.
                SetOnFloor(false);
            }

            if (isWalking)
            {
                base.transform.Translate(0, 0, Time.deltaTime * speed * (_framesSkipped));
                walkedFrames++;
                // setOnFloorEveryXFrame must be above zero, because a modulo by zero throws.
                if (walkedFrames % setOnFloorEveryXFrame == 0)
                {
                    walkedFrames = 0;
                    SetOnFloor(false);
                }
            }
            else if (RandomPercentChance(0.1f))
            {
                SetAnimation(GetRandomIdleAnimation());
            }
        }

        private void SetAnimation(string animationName)
        {
            animator.SetTrigger(animationName);
        }

        private void SetOnFloor(bool _randomRotation = true, bool _increaseRayStartUp = false)
        {
            var rayStartUp = -0.25f;
            if (_increaseRayStartUp)
            {
                // This is integer division: 5 attempts give -1, so rayStartUp becomes -1.25 and
                // the ray starts 1.25 units above the creature; fewer than 4 attempts add nothing.
                rayStartUp += (-setOnFloorAttempts)/4;
            }
            Vector3 rayOrigin = base.gameObject.transform.position - (Vector3.up * (rayStartUp));
            Vector3 rayDirection = Vector3.up * -1;
            var ray = new Ray(rayOrigin, rayDirection);
            if (Physics.Raycast(ray, out RaycastHit hit, 100f, ignoredLayerMasks))
            {
                // A hit on a player leaves the position unchanged and returns before the attempt
                // is counted.
                if (hit.collider.GetComponentInParent<PlayerMainController>() != null)
                    return;

                base.gameObject.transform.position = hit.point;
                var randomYRotation = _randomRotation ? Random.value * 360f : 0f;
                Quaternion newYRotation = Quaternion.Euler(0.0f, 0.0f, randomYRotation);
                Quaternion newSurfaceRotation = Quaternion.LookRotation(hit.normal) * (newYRotation * Quaternion.Euler(90f, 0f, 0f));
                base.gameObject.transform.rotation = newSurfaceRotation;
                wasSetOnFloor = true;
            }
            ++setOnFloorAttempts;
        }

        private string GetRandomIdleAnimation()
        {
            // The int overload excludes the maximum, so any list index can come out; the list must
            // not be empty.
            return animParamIdleAnimations[UnityEngine.Random.Range(0, animParamIdleAnimations.Count)];
        }

        private void PlaceRandomlyInBounds()
        {
            var extents = areaBounds.extents;
            // The offsets span the bounds extents around the parent's origin, because they are
            // applied as a local position.
            Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-extents.x, extents.x), UnityEngine.Random.Range(-extents.y, extents.y), UnityEngine.Random.Range(-extents.z, extents.z));
            base.transform.localPosition = randomPosition;
            SetOnFloor();
        }
    }
}
