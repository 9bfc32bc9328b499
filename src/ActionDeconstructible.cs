/*
 * Handles deconstruction of a built or scene-placed object with the multitool in deconstruct mode.
 * Start caches the multitool and the player's equipment once the local player starts, then
 * OnAction checks the chip tier and hands off to Deconstruct. Scene objects are destroyed through
 * WorldObjectsHandler, and on success the recipe ingredients go to the backpack or the floor with
 * one notice per item; other objects delegate to their parent GroupNetworkBase.
 * CheckDeconstructOnServer supplies a blocking status that DisplayStatus turns into a cursor
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionDeconstructible : Actionnable
    {
        /// <summary>
        /// Root whose components (WorldObjectAssociated, InventoryAssociated, child Panels) and
        /// bounds drive every check here.
        /// </summary>
        public GameObject gameObjectRoot;

        [Tooltip("Tier of deconstruction chip required. Default : 1")]
        public int levelRequiredToDeconstruct = 1;

        [Tooltip("Check Inside Before Deconstruction")]
        public bool checkInsideBeforeDeconstruction;

        [Tooltip("Can Deconstruct If Container Not Empty, this will destroy worldobjects in container")]
        public bool canDeconstructIfContainerNotEmpty;

        [Tooltip("Everything built in the collider will block deconstruction (gameObjectRoot bounds if not set)")]
        public Collider insideObjectsColliderDetection;

        [Tooltip("Time for the object to be deconstructed. Default : 1")]
        public float deconstructTime;

        /// <summary>
        /// Static, so shared by all instances and resolved once; playerEquipment is per instance
        /// but resolved the same way.
        /// </summary>
        static PlayerMultitool playerMultitool;
        private PlayerEquipment playerEquipment;

        public override void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                // Both stay null until the local player has started, so OnAction and Deconstruct
                // depend on this callback having run.
                playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
                playerEquipment = playerEquipment != null ? playerEquipment : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment();
            });

            // Zero, the unset default, becomes 1 second, matching the tooltip.
            if (deconstructTime == 0)
            {
                deconstructTime = 1;
            }

            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerDeconstructionName);
        }

        public override void OnAction()
        {
            if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            // Any required tier above the equipment level blocks; the one message names tier 2.
            if (playerEquipment.GetDeconstructorLevel() < levelRequiredToDeconstruct)
            {
                _hudHandler.DisplayCursorText("UI_Deconstruct_chip2_required", 3);
                Managers.GetManager<GlobalAudioHandler>().PlayCantDo();
                return;
            }

            // base.OnAction runs only after the mode and tier checks pass, and before
            // deconstruction starts.
            base.OnAction();

            Deconstruct();
        }

        public override void OnHover()
        {
            if (playerMultitool == null || playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            if (gameObjectRoot == null)
            {
                return;
            }

            Group associatedGroup = null;

            // The group comes from the attached world object first, else from a spawned
            // GroupNetworkBase in the parents; with neither, no prompt or hint is shown but
            // base.OnHover still runs.
            WorldObjectAssociated worldObjectAssociated = gameObjectRoot.GetComponent<WorldObjectAssociated>();
            if (worldObjectAssociated != null && worldObjectAssociated.GetWorldObject() != null && worldObjectAssociated.GetWorldObject().GetGroup() != null)
            {
                associatedGroup = worldObjectAssociated.GetWorldObject().GetGroup();
            }
            else if (gameObjectRoot.GetComponentInParent<GroupNetworkBase>() != null && gameObjectRoot.GetComponentInParent<GroupNetworkBase>().IsSpawned)
            {
                associatedGroup = gameObjectRoot.GetComponentInParent<GroupNetworkBase>().GetGroup();
            }

            if (associatedGroup != null)
            {
                // With a controller the code is empty but the group is still passed.
                _hudHandler.DisplayCursorText(!GamepadConfig.Instance.GetIsUsingController() ? "UI_Deconstruct" : "", 0, associatedGroup);
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", true);
            }

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Clears the code set during hover: "UI_Deconstruct", or empty with a controller.
            _hudHandler.CleanCursorTextIfCode("UI_Deconstruct");
            _hudHandler.CleanCursorTextIfCode("");
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", false);
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_Deconstruct");
            _hudHandler.CleanCursorTextIfCode("");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", false);
            }
            // Destroy cleanup also stops the AnimateRecolt animation, which hover-out does not.
            StopDeconstructAnim();
        }

        private void Deconstruct()
        {
            if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            // Tiers above 2 divide the time by the tier: 1 second at tier 4 becomes 0.25, while
            // tiers 1 and 2 keep the full time.
            float currentDeconstructTime = deconstructTime;
            if (playerEquipment.GetDeconstructorLevel() > 2)
            {
                currentDeconstructTime = currentDeconstructTime / playerEquipment.GetDeconstructorLevel();
            }

            // Scene-placed objects are removed locally through WorldObjectsHandler; anything else
            // goes to the parent GroupNetworkBase with the adjusted time.
            if (gameObjectRoot.GetComponent<WorldObjectFromScene>())
            {
                if (gameObjectRoot.GetComponent<InventoryAssociated>() != null)
                {
                    // The inventory arrives through a callback. A non-empty one blocks removal
                    // unless canDeconstructIfContainerNotEmpty, as on the server.
                    gameObjectRoot.GetComponent<InventoryAssociated>().GetInventory((inventory) =>
                    {
                        if (!canDeconstructIfContainerNotEmpty && inventory.GetInsideWorldObjects().Count > 0)
                        {
                            DisplayStatus(DeconstructStatus.InventoryNotEmpty);
                            return;
                        }

                        DestroyFromScene(currentDeconstructTime);
                    });

                    // Returns so DestroyFromScene is not also called before the inventory callback
                    // decides.
                    return;
                }

                DestroyFromScene(currentDeconstructTime);
            }
            else
            {
                gameObjectRoot.GetComponentInParent<GroupNetworkBase>().Deconstruct(currentDeconstructTime);
            }
        }

        private void DestroyFromScene(float currentDeconstructTime)
        {
            // The animation, refunds and notices follow only when the callback reports a
            // successful destroy.
            WorldObjectsHandler.Instance.DestroyWorldObjectFromScene(gameObjectRoot.GetComponent<WorldObjectAssociated>().GetWorldObject(), currentDeconstructTime, (success) =>
            {
                if (success)
                {
                    StartDeconstructAnim();

                    // Refunds go to the active player's backpack inventory, not the equipment
                    // inventory used for the tier check.
                    RetrieveResources(Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory(), out var dropped, out var stored);
                    DisplayDeconstructResult(dropped.ToArray(), stored.ToArray());
                }
            });
        }

        /**
         * To be called on server only
         * */
        public DeconstructStatus CheckDeconstructOnServer()
        {
            // The inside check comes first, so an object that is both occupied and holding items
            // reports SomethingInside.
            if (!CheckSomethingInsideIfNeeded())
            {
                return DeconstructStatus.SomethingInside;
            }

            if (!canDeconstructIfContainerNotEmpty && gameObjectRoot.GetComponent<InventoryAssociated>() != null)
            {
                // Check if inventory empty
                if (InventoriesHandler.Instance.GetInventoryById(gameObjectRoot.GetComponent<InventoryAssociated>().GetInventoryId()).GetInsideWorldObjects().Count > 0)
                {
                    return DeconstructStatus.InventoryNotEmpty;
                }
            }

            return DeconstructStatus.Ok;
        }

        public void DisplayStatus(DeconstructStatus status)
        {
            // Ok and any other status display nothing.
            if (status == DeconstructStatus.SomethingInside)
            {
                _hudHandler.DisplayCursorText("UI_CantDeconstructIfSomethingInside", 3);
            }
            if (status == DeconstructStatus.InventoryNotEmpty)
            {
                _hudHandler.DisplayCursorText("UI_CantDeconstructIfInventory", 3);
            }
        }

        public void DisplayDeconstructResult(int[] dropped, int[] stored)
        {
            InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();

            // Every notice uses the same 2.5 value; dropped groups are listed before stored ones,
            // one entry per hash, duplicates included.
            float at = 2.5f;

            foreach (int d in dropped)
            {
                Group group = GroupsHandler.GetGroupFromHash(d);
                informationsDisplayer.AddInformation(at, Readable.GetGroupName(group), DataConfig.UiInformationsType.DropOnFloor, group.GetImage());
            }

            foreach (int s in stored)
            {
                Group group = GroupsHandler.GetGroupFromHash(s);
                informationsDisplayer.AddInformation(at, Readable.GetGroupName(group), DataConfig.UiInformationsType.InInventory, group.GetImage());
            }
        }

        /// <summary>
        /// Both lists stay empty when the root has no world object or group, or when free craft is
        /// on; otherwise each ingredient lands in exactly one list as its stableHashCode.
        /// </summary>
        public void RetrieveResources(Inventory playerInventory, out List<int> dropped, out List<int> stored)
        {
            WorldObjectAssociated worldObjectAssociated = gameObjectRoot.GetComponent<WorldObjectAssociated>();

            dropped = new List<int>();
            stored = new List<int>();

            if (worldObjectAssociated != null && worldObjectAssociated.GetWorldObject() != null && worldObjectAssociated.GetWorldObject().GetGroup() != null)
            {
                // Copying into a new list lets panel ingredients be appended without altering the
                // collection the recipe returned.
                List<Group> ingredientsGroupInRecipe = new List<Group>(worldObjectAssociated.GetWorldObject().GetGroup().GetRecipe().GetIngredientsGroupInRecipe());

                // Each child Panel with a constructible group adds that group's recipe, so a root
                // with two fitted panels refunds its own recipe plus both panel recipes.
                foreach (Panel panel in gameObjectRoot.GetComponentsInChildren<Panel>())
                {
                    GroupConstructible gc = panel.GetPanelGroupConstructible();
                    if (gc != null)
                    {
                        foreach (Group g in gc.GetRecipe().GetIngredientsGroupInRecipe())
                        {
                            ingredientsGroupInRecipe.Add(g);
                        }
                    }
                }

                if (!Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
                {
                    foreach (Group recipeItemGroup in ingredientsGroupInRecipe)
                    {
                        // Checked before each item: a null or full inventory sends that item to
                        // the floor 1 unit above the root, so if IsFull turns true before the
                        // third of three ingredients, two are stored and one dropped.
                        if (playerInventory == null || playerInventory.IsFull())
                        {
                            WorldObjectsHandler.Instance.CreateAndDropOnFloor(recipeItemGroup, gameObjectRoot.transform.position + new Vector3(0, 1, 0), 0, true, true);
                            dropped.Add(recipeItemGroup.stableHashCode);
                        }
                        else
                        {
                            InventoriesHandler.Instance.AddItemToInventory(recipeItemGroup, playerInventory);
                            stored.Add(recipeItemGroup.stableHashCode);
                        }
                    }
                }
            }
        }

        public void StartDeconstructAnim()
        {
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerAudio().PlayDeconstruct();
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerShareState().StartDeconstructing();
            PlayerMainController playerShared = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            if (playerShared != null)
            {
                playerShared.GetAnimations().AnimateRecolt(true);
            }
        }

        private void StopDeconstructAnim()
        {
            // Tolerates a missing PlayersManager or player, since it is called from OnDestroy.
            PlayerMainController playerSource = Managers.GetManager<PlayersManager>() != null ? Managers.GetManager<PlayersManager>().GetActivePlayerController() : null;

            if (playerSource != null)
            {
                playerSource.GetAnimations().AnimateRecolt(false);
            }
        }

        private bool CheckSomethingInsideIfNeeded()
        {
            bool canDeconstruct = true;
            // Uses insideObjectsColliderDetection's bounds when set, else the combined bounds of
            // the root's children.
            Bounds boundsCheck = insideObjectsColliderDetection != null ? insideObjectsColliderDetection.bounds : BoundsHelper.GetBoundsOfChildren(gameObjectRoot);

            if (checkInsideBeforeDeconstruction)
            {
                List<WorldObject> objectsInside = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
                WorldObjectAssociated objectAssociated = gameObjectRoot.GetComponent<WorldObjectAssociated>();
                foreach (WorldObject wo in objectsInside)
                {
                    // An object blocks when its position lies in the bounds, it is not this root's
                    // own world object, and its category is not BaseBuilding; any other
                    // constructed object standing inside blocks, while BaseBuilding pieces never
                    // do.
                    if (boundsCheck.Contains(wo.GetPosition()) && wo != objectAssociated.GetWorldObject() && ((GroupConstructible)wo.GetGroup()).GetGroupCategory() != DataConfig.GroupCategory.BaseBuilding)
                    {
                        canDeconstruct = false;
                    }
                }
            }

            // Always true when checkInsideBeforeDeconstruction is off.
            return canDeconstruct;
        }

        public GameObject GetRootGameObject()
        {
            return gameObjectRoot;
        }
    }
}
