/*
 * Manages the placement ghost for constructible items: SetNewGhost spawns a preview when the
 * backpack holds the recipe ingredients or free craft is on, rotation input turns it in free,
 * 90-degree or snapped steps, and the action input places it. Placement calls back into
 * OnConstructed, which clears the ghost, plays sound and animation, and removes a carried copy of
 * the item or else its ingredients from the backpack. If that removal succeeds while the
 * accessibility key is held, a new ghost of the same item is created for chain building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerBuilder : MonoBehaviour
    {

        private GroupConstructible ghostGroupConstructible;
        private ConstructibleGhost ghost;

        private float timeCreatedGhost;
        /// <summary>
        /// Seconds after creating a ghost during which InputOnAction ignores placement, unless free
        /// craft is on.
        /// </summary>
        private float timeCantBuildInterval = 0.3f;

        private GroupConstructible previousGroupConstructed;

        /// <summary>
        /// Counts rotation inputs that each arrive within 0.33 s of the previous one; any slower
        /// input resets it to 0, and more than 25 in a row shows a hint unless the item only
        /// rotates in fixed steps.
        /// </summary>
        private int rotationInShortSpan;
        private float timeLastRotation;
        public bool SetNewGhost(GroupConstructible groupConstructible)
        {
            ghostGroupConstructible = groupConstructible;
            List<Group> ingredients = groupConstructible.GetRecipe().GetIngredientsGroupInRecipe();
            bool hasIngredients = GetComponent<PlayerMainController>().GetPlayerBackpack().GetInventory().ContainsItems(ingredients);
            bool hasFreeCraftEnabled = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();
            bool canCreateGhost = hasIngredients || hasFreeCraftEnabled;

            if (ghost == null && canCreateGhost)
            {
                GameObject obj = Instantiate(ghostGroupConstructible.GetAssociatedGameObject());
                ghost = obj.AddComponent<ConstructibleGhost>();
                ghost.InitGhost(ghostGroupConstructible, GetComponent<PlayerAimController>());

                GetComponent<PlayerAudio>().PlayCreateGhost();

                timeCreatedGhost = Time.time;

                // The chain-build hint appears only when the same item is chosen twice in a row
                // with the accessibility key up and no controller in use.
                if (groupConstructible == previousGroupConstructed && !GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey() && !GamepadConfig.Instance.GetIsUsingController())
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_chain_build", 3f);

                previousGroupConstructed = groupConstructible;

                return true;
            }
            return false;
        }

        public void InputOnRotateObject(Vector2 rotate, bool _isPressingAccessibilityKey)
        {
            if (rotate.y == 0)
                return;

            if (ghost == null)
                return;
            rotationInShortSpan = Time.time - timeLastRotation < .33f ? rotationInShortSpan + 1 : 0;
            if (rotationInShortSpan > 25 && !GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey() && !ghostGroupConstructible.GetRotationFixed())
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_rotate_quickly", 3f);
            }
            timeLastRotation = Time.time;
            if (ghostGroupConstructible.GetRotationFixed())
            {
                float multiplier = rotate.y > 0 ? 1f : -1f;
                ghost.gameObject.transform.Rotate(0, 90 * multiplier, 0);
            }
            else
            {
                if (_isPressingAccessibilityKey)
                {
                    Vector3 eulerAngles = ghost.gameObject.transform.localEulerAngles;
                    eulerAngles.y += rotate.y;
                    // Snaps to the next multiple of 90 in the turn direction: from 100° with +1
                    // the angle becomes 101 and rounds up to 180, an 80° turn; with −1 it becomes
                    // 99 and rounds down to 90, a −10° turn.
                    eulerAngles.y = rotate.y > 0 ? Mathf.Ceil(eulerAngles.y / 90) * 90 : Mathf.Floor(eulerAngles.y / 90) * 90;
                    
                    ghost.gameObject.transform.Rotate(0, eulerAngles.y - ghost.gameObject.transform.localEulerAngles.y, 0);
                }
                else
                    ghost.gameObject.transform.Rotate(0, rotate.y * 0.05f, 0);

            }
        }

        public void InputOnAction(bool isPressingAccessibilityKey)
        {
            if (ghost != null)
            {
                if (Time.time < timeCreatedGhost + timeCantBuildInterval && !Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft()) 
                    return;
                ghost.Place(OnConstructed);
            }
        }

        private void OnConstructed(GameObject result)
        {
            // Runs after the inventory removal completes; the key state is read at that moment,
            // and items whose recipe has no ingredients never chain.
            Action<bool> checkChainBuild = new Action<bool>((success) =>
            {
                if (success)
                {
                    if (GetComponent<PlayerInputDispatcher>().IsPressingAccessibilityKey() && ghostGroupConstructible.GetRecipe().GetIngredientsGroupInRecipe().Count > 0)
                        SetNewGhost(ghostGroupConstructible);
                }
            });
            // Cleared before the callback can fire so SetNewGhost, which refuses while a ghost
            // exists, can create the next one.
            ghost = null;
            GetComponent<PlayerAudio>().PlayBuildGhost();
            GetComponent<PlayerAnimations>().AnimateConstruct(true);
            GetComponent<PlayerShareState>().StartConstructing();
            Invoke("StopAnimation", 0.5f);
            Inventory backpackInventory = GetComponent<PlayerBackpack>().GetInventory();
            // A carried, already built copy of the item is consumed in preference to the recipe
            // ingredients.
            if (backpackInventory.ContainsItems(new List<Group>() { ghostGroupConstructible }))
                InventoriesHandler.Instance.RemoveItemsFromInventory(new List<Group>() { ghostGroupConstructible }, backpackInventory, true, true, checkChainBuild);
            else
                InventoriesHandler.Instance.RemoveItemsFromInventory(ghostGroupConstructible.GetRecipe().GetIngredientsGroupInRecipe(), backpackInventory, true, true, checkChainBuild);
        }

        public bool GetIsGhostExisting()
        {
            return ghost != null;
        }

        public void InputOnCancelAction()
        {
            if (ghost != null)
            {
                ghost.GetComponent<ConstructibleGhost>().DestroyGhost();
            }
        }
        private void StopAnimation()
        {
            GetComponent<PlayerAnimations>().AnimateConstruct(false);
        }
    }
}
