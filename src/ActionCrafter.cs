/*
 * Opens a craft window bound to this crafter and plays a local crafting visual when an item is
 * made. OnAction skips deconstruct mode, then, when cantCraftIfSpawnContainsObject is set, asks
 * WorldObjectsHandler whether something sits at the spawn point before DoOnAction opens the
 * window. The window reads time, identifier and spawn position back through the getters.
 * CraftAnimation can notify the parent ConstructibleProxy, then shows a dissolving copy of the
 * item on the spawn point for nearby players.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionCrafter : Actionnable
    {
        public float craftTime = 1.5f;
        public bool rotate = true;
        public GameObject craftSpawn;
        public float craftAnimationDistance = 10f;
        public AudioSource audioOnCraft;
        public List<ParticleSystem> particlesOnCraft;
        public DataConfig.CraftableIn craftableIdentifier;
        public bool cantCraftIfSpawnContainsObject;
        public bool cantCraft;
        public string titleLocalizationId;
        public string hoverLocalizationId;

        static PlayerMultitool playerMultitool;
        string hoverFinalId;

        public override void Start()
        {
            // An empty or null hover id falls back to UI_Craft; OnHover and OnDestroy both use the
            // resolved id, so cleanup matches what was shown.
            hoverFinalId = hoverLocalizationId == "" || hoverLocalizationId == null ? "UI_Craft" : hoverLocalizationId;
        }

        public override void OnAction()
        {
            playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
            if (playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct) return;

            if (cantCraftIfSpawnContainsObject)
            {
                // The check is callback-based: the window opens only when the callback reports
                // nothing at the spawn position, otherwise only a cursor message appears.
                WorldObjectsHandler.Instance.HasWorldObjectAtPosition(craftSpawn.transform.position, (result) =>
                {
                    if (result)
                    {
                        _hudHandler.DisplayCursorText("UI_craft_contains_object");
                    }
                    else
                    {
                        DoOnAction();
                    }
                });
            }
            else
            {
                DoOnAction();
            }
        }

        void DoOnAction()
        {
            UiWindowCraft windowCraft = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Craft) as UiWindowCraft;
            // The window opens even when cantCraft is set; the second argument passes whether
            // crafting is allowed.
            windowCraft.SetCrafter(this, !cantCraft);
            windowCraft.ChangeTitle(Localization.GetLocalizedString(titleLocalizationId));
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText(hoverFinalId);
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Craft", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode(hoverFinalId);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Craft", false);
            }
        }

        public DataConfig.CraftableIn GetCrafterIdentifier()
        {
            return craftableIdentifier;
        }

        public float GetCraftTime()
        {
            return craftTime;
        }

        public Vector3 GetSpawnPosition()
        {
            return craftSpawn.transform.position;
        }

        public void PlayCraftSound()
        {
            if (audioOnCraft != null)
            {
                audioOnCraft.Play();
            }
        }

        public void CraftAnimation(GroupItem groupItem, bool dispatchToServer = true)
        {
            if (dispatchToServer)
            {
                // With dispatchToServer true the parent ConstructibleProxy is given the group's
                // stableHashCode; the local visual below runs either way, subject to distance.
                GetComponentInParent<ConstructibleProxy>().StartCraftAnimation(groupItem.stableHashCode);
            }

            PlayerMainController playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            // Players at craftAnimationDistance or farther get nothing; with the default 10, a
            // player 12 units away sees no copy, particles or sound.
            if (playerSource != null && math.distance(playerSource.transform.position, transform.position) < craftAnimationDistance)
            {
                GameObject visual = Instantiate(groupItem.GetAssociatedGameObject());

                // These overrides write the field itself, so GetCraftTime and later crafts also
                // see 1 or 7 seconds.
                if (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft() && Application.isEditor)
                {
                    craftTime = 1f;
                }

                if (GameConfig.IsTrailerBuild)
                {
                    craftTime = 7f;
                }

                // The copy is visual only: colliders and particles are removed and bodies made
                // kinematic so it neither collides nor falls.
                GameObjects.RemoveCollidersOnChildren(visual);
                GameObjects.RemoveParticlesOnChildren(visual);
                GameObjects.SetKinematicOnChildren(visual, true);

                Material constructionMaterial = Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial();

                GhostFx ghost = visual.AddComponent<GhostFx>();
                // The first argument scales with craft time: the default 1.5 seconds gives about
                // -0.0067.
                ghost.StartDisolveAnimation(-0.01f / craftTime, 0.55f, constructionMaterial);

                foreach (ParticleSystem ps in particlesOnCraft)
                {
                    ps.Play();
                }

                Vector3 boundsSize = craftSpawn.GetComponent<Renderer>().bounds.size;
                // The copy is lowered by half the spawn renderer's bounds height, so a height of 2
                // puts it 1 unit below the spawn point, then parented so it follows the spawn.
                visual.transform.position = craftSpawn.transform.position - new Vector3(0, boundsSize.y / 2, 0);
                visual.transform.SetParent(craftSpawn.transform);

                if (rotate)
                {
                    Turn_Move turnMove = visual.AddComponent<Turn_Move>();
                    turnMove.TurnY = 180;
                    turnMove.World = true;
                }

                PlayCraftSound();

                // Destroying after craftTime seconds ties the visual's lifetime to the craft
                // duration.
                Destroy(visual, craftTime);
            }
        }
    }
}
