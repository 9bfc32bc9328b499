/*
 * Turns a spawned construction into an inert placement preview, then commits or discards it.
 * InitGhost must run first: it stores the group and the aim controller that constraints read
 * through GetPlayerAimController, strips colliders, particles, audio and DestroyIfGhost objects,
 * and adds ConstraintOnAim and GhostPlacementChecker. Place consults the checker and either
 * applies a panel change through ConstraintSamePanel or creates the world object at the ghost's
 * pose. Gamepad build hints stay shown while the ghost exists and are hidden when it is destroyed.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    public class ConstructibleGhost : MonoBehaviour
    {
        private GroupConstructible _groupConstructible;
        private PlayerAimController _playerAimController;

        public void InitGhost(GroupConstructible ghostGroupConstructible, PlayerAimController playerAimController)
        {
            _groupConstructible = ghostGroupConstructible;
            _playerAimController = playerAimController;
            // Only the root changes layer; children keep theirs.
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            GameObjects.RemoveParticlesOnChildren(gameObject);
            GameObjects.RemoveCollidersOnChildren(gameObject, false);
            GameObjects.SetKinematicOnChildren(gameObject, true);
            // Each is added only when absent, so a prefab can carry its own configured instance.
            if (gameObject.GetComponent<ConstraintOnAim>() == null)
            {
                gameObject.AddComponent<ConstraintOnAim>();
            }
            if (gameObject.GetComponent<GhostPlacementChecker>() == null)
            {
                gameObject.AddComponent<GhostPlacementChecker>();
            }

            // Cleared on the root and every child so none of the ghost's objects stay flagged
            // static while it moves.
            gameObject.isStatic = false;
            foreach (Transform gotrans in gameObject.GetComponentsInChildren<Transform>())
            {
                gotrans.gameObject.isStatic = false;
            }
            foreach (AudioSource audioSourceTodestroy in gameObject.GetComponentsInChildren<AudioSource>())
            {
                Destroy(audioSourceTodestroy);
            }
            foreach (DestroyIfGhost destroyIfGhost in gameObject.GetComponentsInChildren<DestroyIfGhost>())
            {
                // DestroyImmediate removes them at once, so later lookups in this frame do not see
                // them.
                DestroyImmediate(destroyIfGhost.gameObject);
            }
        }

        private void Update()
        {
            // Set to visible every frame, which also restores the hints if they were hidden
            // elsewhere.
            SetGamepadButtonHints(true);
            // Any open UI window cancels the ghost.
            if (Managers.GetManager<WindowsHandler>().GetHasUiOpen())
            {
                DestroyGhost();
            }
        }

        public bool Place(Action<GameObject> result = null)
        {
            // Needs the checker added by InitGhost; returning false leaves the ghost alive so the
            // caller can retry.
            if (gameObject.GetComponent<GhostPlacementChecker>().GetPositioningStatus())
            {
                ConstraintSamePanel sameTypePanel = gameObject.GetComponent<ConstraintSamePanel>();
                
                if (sameTypePanel != null)
                {
                    // The preview is cancelled before the real change is applied; the callback
                    // gets null because no new object is created.
                    sameTypePanel.GetAimedAtPanel().CancelLocalPanel();
                    sameTypePanel.GetAimedAtPanel().ChangePanel(sameTypePanel.GetAssociatedSubPanelType(), true, true);
                    result?.Invoke(null);
                }
                else
                {
                    // The callback is forwarded to object creation, which decides when it runs.
                    WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(_groupConstructible, gameObject.transform.position, gameObject.transform.rotation, true, false, true, result);
                }
                // Both branches destroy the ghost after committing.
                Destroy(gameObject);
                return true;
            }
            return false;
        }

        public PlayerAimController GetPlayerAimController()
        {
            return _playerAimController;
        }

        public void DestroyGhost()
        {
            // Cancels any panel preview first so the previewed panel returns to its real state.
            if (GetComponent<ConstraintSamePanel>() != null)
            {
                GetComponent<ConstraintSamePanel>().ResetPreviousAimAtPanel();
            }
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            SetGamepadButtonHints(false);
        }

        private void SetGamepadButtonHints(bool visible)
        {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Build", visible);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Rotate", visible);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Chain", visible);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Cancel", visible);
        }
    }
}
