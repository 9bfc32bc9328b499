/*
 * Pulls a construction ghost so that this point lands on a matching SnapReceiver. The component
 * removes itself unless a ConstructibleGhost is above it; otherwise, after 0.5 s it adds a trigger
 * box sized from its original collider. A trigger entry with a receiver holding one of
 * identifiersToSnap marks it snapped, and each LateUpdate then shifts the whole ghost by the
 * offset to the receiver's first child until that offset reaches leaveSnapDistance, toggling the
 * builder's snap icon.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

namespace SpaceCraft
{
    public class SnapPoint : MonoBehaviour
    {
        [Tooltip("This will only snap to collider with this SnapsIdentifier")]
        public List<DataConfig.SnapsIdentifier> identifiersToSnap;
        public float leaveSnapDistance = 4;
        public bool useForward;

        private Bounds saveColliderBounds;
        private BoxCollider newCollider;
        private Transform snapReceiverRef;
        private BuilderDisplayer builderDisplayer;
        private GameObject ghostObject;

        private bool isSnapped;

        void Start()
        {
            if (GetComponentInParent<ConstructibleGhost>() == null)
            {
                Destroy(this);
                return;
            }
            // Read before the delayed collider exists; needs a Collider on this object.
            saveColliderBounds = GetComponent<Collider>().bounds;
            Invoke(nameof(RecreateCollider), 0.5f);

            builderDisplayer = Managers.GetManager<DisplayersHandler>().GetBuilderDisplayer();
            ghostObject = GetComponentInParent<ConstructibleGhost>().gameObject;
        }

        private void RecreateCollider()
        {
            newCollider = gameObject.AddComponent<BoxCollider>();
            // Local center at this object's origin, with the world bounds size of the original
            // collider.
            newCollider.center = new Vector3(0, 0, 0);
            newCollider.size = saveColliderBounds.size;
            newCollider.isTrigger = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<SnapReceiver>() != null)
            {
                foreach (DataConfig.SnapsIdentifier snapsIdentifier in identifiersToSnap)
                {
                    if (other.gameObject.GetComponent<SnapReceiver>().HasSnapIdentifier(snapsIdentifier))
                    {
                        // Snaps to the receiver's first child, not the receiver itself; the first
                        // matching identifier wins.
                        snapReceiverRef = other.gameObject.transform.GetChild(0);
                        isSnapped = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after Update, so the shift applies after ConstraintOnAim has repositioned the ghost
        /// on the aim ray that frame.
        /// </summary>
        private void LateUpdate()
        {
            if (isSnapped)
            {
                Snap();
            }
        }

        private void Snap()
        {
            // Nothing happens before RecreateCollider has run.
            if (newCollider == null) return;
            // With useForward, both forwards must point nearly opposite (dot at most -0.9, within
            // about 26 degrees); otherwise the frame is skipped but the snap is kept.
            if (useForward && math.dot(transform.forward, snapReceiverRef.transform.forward) > -0.9f) return;

            Vector3 posSnap = snapReceiverRef.transform.position - newCollider.gameObject.transform.position;
            // An offset of 3 moves the ghost by 3 and keeps the snap; an offset of 5 exceeds the
            // default 4 and releases it until the next trigger entry.
            if (math.length(posSnap) < leaveSnapDistance)
            {
                ghostObject.transform.position += posSnap;
                builderDisplayer.SetSnapsIconStatus(true);
            }
            else
            {
                isSnapped = false;
                builderDisplayer.SetSnapsIconStatus(false);
            }
        }

        private void OnDestroy()
        {
            // Null when the component removed itself in Start.
            if (builderDisplayer != null)
            {
                builderDisplayer.SetSnapsIconStatus(false);
            }
        }
    }
}
