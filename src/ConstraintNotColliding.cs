/*
 * Blocks placement of a construction ghost while its trigger volume overlaps other colliders, and
 * outlines up to eleven of those colliders with error-material cubes. On a ghost, Start copies the
 * shape of the child tagged ConstructibleCollisionDetector onto the root as a trigger and starts a
 * polling coroutine; on any other object that child is destroyed. OnTriggerEnter filters out many
 * kinds of objects and adds the rest to a set, OnTriggerExit removes them, and whether the set is
 * empty decides isConstraintRespected. A dirty flag shared by the trigger callbacks and the
 * coroutine rebuilds the highlight cubes at most once per 0.1 s poll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

namespace SpaceCraft
{
    public class ConstraintNotColliding : BuildConstraint
    {
        /// <summary>
        /// Off by default, so Terrain colliders are ignored unless this is set; the three flags
        /// below start on, and clearing one drops that class of collider in OnTriggerEnter.
        /// </summary>
        public bool collideWithTerrain;
        public bool collideWithMinables = true;
        public bool collideWithWater = true;
        public bool collideWithRocks = true;
        private Material _cantConstructMaterial;
        /// <summary>
        /// Colliders currently overlapping that passed the filters; being a HashSet, one collider
        /// counts once however often its enter fires.
        /// </summary>
        private HashSet<Collider> _collidersTriggered = new HashSet<Collider>();
        /// <summary>
        /// Set by the trigger callbacks and cleared by the coroutine after redrawing, so highlights
        /// rebuild only after the set changed.
        /// </summary>
        private bool _collidersTriggeredHasChanged;
        /// <summary>
        /// Highlight cubes from the last redraw, destroyed at the start of the next one.
        /// </summary>
        private List<GameObject> _highlightsCubes = new List<GameObject>();
        private void Start()
        {
            // Runs before base.Start, so on a non-ghost the detector child is queued for
            // destruction before anything else in Start.
            DestroyCollisionDetectorTriggerIfNotOnGhost();
            base.Start();

            _cantConstructMaterial = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterialError();
            // Only a ghost gets the copied trigger, the Rigidbody and the highlight coroutine;
            // other objects stop here.
            if (GetComponent<ConstructibleGhost>() == null) return;
            foreach (HomemadeTag tag in GetComponentsInChildren<HomemadeTag>())
            {
                if (tag.GetHomemadeTag() == DataConfig.HomemadeTag.ConstructibleCollisionDetector)
                {
                    BoxCollider boxCollider = tag.gameObject.GetComponentInChildren<BoxCollider>();
                    CapsuleCollider capsuleCollider = tag.gameObject.GetComponentInChildren<CapsuleCollider>();
                    // A capsule takes precedence when the detector has both; the copy uses the
                    // detector's world bounds center as the new collider's center.
                    if (capsuleCollider != null)
                    {
                        CapsuleCollider newCapsuleCollider = gameObject.AddComponent<CapsuleCollider>();
                        newCapsuleCollider.isTrigger = true;
                        newCapsuleCollider.center = capsuleCollider.bounds.center;
                        newCapsuleCollider.radius = capsuleCollider.radius;
                        newCapsuleCollider.height = capsuleCollider.height;
                    }
                    else if (boxCollider != null)
                    {
                        BoxCollider newBoxCollider = gameObject.AddComponent<BoxCollider>();
                        newBoxCollider.isTrigger = true;
                        newBoxCollider.center = boxCollider.bounds.center;
                        // The box takes the detector's world-space bounds size, so a rotated or
                        // scaled detector yields an axis-aligned extent.
                        newBoxCollider.size = boxCollider.bounds.size;
                    }

                    // Unity sends trigger messages only when a Rigidbody is involved; a kinematic
                    // one keeps physics from moving the ghost.
                    if (gameObject.GetComponent<Rigidbody>() == null)
                    {
                        gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    }
                }
            }

            // Checks every 0.1 s whether the highlight cubes need redrawing.
            StartCoroutine(HighlightOtherCollidingsCoroutine(0.1f));
        }

        private void OnTriggerEnter(Collider other)
        {
            // Destroyed colliders never send an exit message, so they are pruned here as well as
            // on exit.
            _collidersTriggered.RemoveWhere(content => content == null);

            // Sector volumes, environment and post-process volumes, achievement and
            // spawn-on-trigger zones, and objects on the listed layers never block placement.
            if (other.gameObject.GetComponent<Sector>() != null) return;
            if (other.gameObject.GetComponent<SectorEnter>() != null) return;
            if (other.gameObject.GetComponent<SectorExit>() != null) return;
            if (other.gameObject.GetComponent<EnvironmentVolume>() != null) return;
            if (other.gameObject.GetComponent<Volume>() != null) return;
            if (other.gameObject.GetComponent<AchievementLocation>() != null) return;
            if (other.gameObject.GetComponent<GenerateOnTrigger>() != null) return;
            if (!collideWithTerrain && other.gameObject.GetComponent<Terrain>() != null) return;
            if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerDeconstructionName)) return;
            if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerSectorName)) return;
            if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast)) return;
            if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerPanelName)) return;
            // Any object carrying this tag is exempt regardless of the flags below.
            if (other.gameObject.GetComponent<HomemadeTag>() != null && other.gameObject.GetComponent<HomemadeTag>().GetHomemadeTag() == DataConfig.HomemadeTag.IgnoreCollisionForConstraintNotColling) return;
            if (!collideWithWater && other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerWaterName)) return;
            if (!collideWithMinables && other.gameObject.GetComponent<ActionMinable>() != null) return;
            // With collideWithRocks off, only colliders with a GroupNetworkBase on themselves or a
            // parent still block; everything else passes.
            if (!collideWithRocks && other.gameObject.GetComponentInParent<GroupNetworkBase>() == null) return;
            // Add returns false for a collider already in the set, so a repeated enter neither
            // re-breaks the constraint nor requests a redraw.
            if (_collidersTriggered.Add(other))
            {
                SetConstraintBroken(true);
                _collidersTriggeredHasChanged = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (_collidersTriggered.Contains(other))
            {
                _collidersTriggered.Remove(other);
                // Placement stays blocked until the last overlapped collider has left; destroyed
                // ones never leave, so they are pruned first.
                _collidersTriggered.RemoveWhere(content => content == null);
                SetConstraintBroken(_collidersTriggered.Count > 0);
                _collidersTriggeredHasChanged = true;
            }
        }

        /// <summary>
        /// Inverts the touching state into the inherited isConstraintRespected flag that placement
        /// checks read.
        /// </summary>
        private void SetConstraintBroken(bool isTouching)
        {
            isConstraintRespected = !isTouching;
        }

        /// <summary>
        /// On objects without ConstructibleGhost, destroys every child GameObject tagged
        /// ConstructibleCollisionDetector.
        /// </summary>
        private void DestroyCollisionDetectorTriggerIfNotOnGhost()
        {
            if (GetComponent<ConstructibleGhost>() == null)
            {
                foreach (HomemadeTag tag in GetComponentsInChildren<HomemadeTag>())
                {
                    if (tag.GetHomemadeTag() == DataConfig.HomemadeTag.ConstructibleCollisionDetector)
                    {
                        Destroy(tag.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Loops until the component is destroyed, which stops its coroutines, and redraws only
        /// when the flag is set.
        /// </summary>
        private IEnumerator HighlightOtherCollidingsCoroutine(float timeRepeat)
        {
            while (true)
            {
                if (_collidersTriggeredHasChanged)
                {
                    HighlightOtherCollidings();
                    _collidersTriggeredHasChanged = false;
                }

                yield return new WaitForSeconds(timeRepeat);
            }
        }

        private void HighlightOtherCollidings()
        {
            // Clears the previous cubes first, so each call draws from scratch.
            for (int k = _highlightsCubes.Count - 1; k > -1; k--)
            {
                Destroy(_highlightsCubes[k]);
            }

            for (int i = 0; i < _collidersTriggered.Count; i++)
            {
                // Stops after index 10, so at most eleven colliders are outlined; a set of 15 gets
                // cubes for the first 11 in set order.
                if (i > 10) break;
                Collider triggeredCollider = _collidersTriggered.ElementAt(i);
                if (triggeredCollider == null) continue;
                GameObject hightlightCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                // Prefers the bounds of the collider's object and its children; a zero size falls
                // back to the collider's own bounds.
                Bounds bounds = BoundsHelper.GetBoundsOfChildren(triggeredCollider.gameObject);
                if (bounds.size == Vector3.zero)
                {
                    bounds = triggeredCollider.bounds;
                }

                hightlightCube.transform.position = bounds.center;
                // Made 10% larger than the bounds so the cube surrounds the object instead of
                // sharing its faces.
                hightlightCube.transform.localScale = bounds.size * 1.1f;
                // The cube's own collider is removed so it cannot enter this trigger or be hit by
                // physics queries.
                Destroy(hightlightCube.gameObject.GetComponent<Collider>());
                hightlightCube.GetComponent < MeshRenderer >().sharedMaterials =  new[]{_cantConstructMaterial};
                hightlightCube.GetComponent < MeshRenderer >().shadowCastingMode = ShadowCastingMode.Off;
                if (!_highlightsCubes.Contains(hightlightCube))
                {
                    _highlightsCubes.Add(hightlightCube);
                }
            }
        }

        private void OnDestroy()
        {
            // Emptying the set first makes the redraw destroy existing cubes and create none.
            _collidersTriggered.Clear();
            HighlightOtherCollidings();
        }
    }
}
