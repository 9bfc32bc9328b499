/*
 * Lets the player pick up an object into the active player's backpack. It first resolves the
 * object's WorldObject, either directly or, when that is missing, by fetching an id through a
 * proxy and looking it up or creating it. It then hands the WorldObject to InventoriesHandler and
 * plays a grab sound on success. Hovering shows the group name, or a "not yet" message while
 * grabbing is disabled, through a world-space displayer, and toggles the gamepad "Grab" hint. The
 * player controller and displayer are static and are resolved lazily on the first action or hover,
 * so every instance shares them.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionGrabable : Actionnable
    {
        /// <summary>
        /// Static and shared by every instance; InitIfNeeded fills it only while it is still null.
        /// </summary>
        static PlayerMainController playerSource;
        static ItemWorldDislpayer itemWorldDisplayer;
        public bool showNameOnHover = true;
        bool canGrab = true;
        /// <summary>
        /// Raised from OnDestroy with the object's WorldObject and false, but only when this object
        /// is destroyed while its scene is still loaded.
        /// </summary>
        public Grabed grabedEvent;

        void InitIfNeeded()
        {
            // Only playerSource is tested, and both statics are assigned together here, so the
            // displayer is set whenever the player controller is.
            if (playerSource == null)
            {
                playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                itemWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetItemWorldDisplayer();
            }
            InEditorVerifications();
        }

        public override void OnAction()
        {
            InitIfNeeded();

            // With no associated WorldObject component in the parents there is nothing to add, so
            // the action silently does nothing.
            if (GetComponentInParent<WorldObjectAssociated>() == null)
                return;

            // A full backpack shows a localized cursor message for one second instead of grabbing.
            if (playerSource.GetPlayerBackpack().GetInventory().IsFull())
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 1f);
                return;
            }

            Grab();
        }

        void Grab()
        {
            // While canGrab is false the action is a no-op; OnHover shows a message instead.
            if (!canGrab)
                return;

            WorldObject worldObject = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
            // When the component has no WorldObject yet but a proxy exists, the id is fetched
            // asynchronously; the grab continues in the callback and this method returns at once.
            if (worldObject == null && GetComponentInParent<WorldObjectAssociatedProxy>() != null)
            {
                GetComponentInParent<WorldObjectAssociatedProxy>().GetId(id =>
                {
                    worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(id);
                    // An id unknown locally gets a new WorldObject built from the parent
                    // container's group and that id, attached to the container's game object.
                    if (worldObject == null)
                    {
                        GroupNetworkContainer groupNetworkContainer = GetComponentInParent<GroupNetworkContainer>();
                        worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(groupNetworkContainer.GetGroup(), id, groupNetworkContainer.gameObject, true);
                    }
                    AddToInventory(worldObject);
                });
                return;
            }
            AddToInventory(worldObject);
        }

        void AddToInventory(WorldObject worldObject)
        {
            // The sound and label hide run only when the handler's callback reports success; a
            // refused addition leaves the label shown.
            InventoriesHandler.Instance.AddWorldObjectToInventory(worldObject, playerSource.GetPlayerBackpack().GetInventory(),
            true,
            success =>
            {
                if (success)
                {
                    playerSource.GetPlayerAudio().PlayGrab();
                    itemWorldDisplayer.Hide();
                }
            });
        }

        void OnDestroy()
        {
            // Cleanup runs only while the scene is loaded, so unloading a scene neither touches
            // the shared displayer nor raises grabedEvent.
            if (gameObject.scene.isLoaded)
            {
                if (_hovering)
                {
                    itemWorldDisplayer.Hide();
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", false);
                }

                // Looked up on this object only, whereas Grab searches the parents.
                WorldObjectAssociated worldObjectAssociated = GetComponent<WorldObjectAssociated>();
                if (worldObjectAssociated != null)
                {
                    WorldObject worldObject = worldObjectAssociated.GetWorldObject();
                    if (grabedEvent != null && worldObject!= null)
                    {
                        grabedEvent(worldObject, false);
                    }
                }
            }
        }

        public override void OnHover()
        {

            // The group comes from this object's WorldObject when one is present; otherwise it
            // falls back to the parent container's group below.
            Group group = GetComponent<WorldObjectAssociated>() != null && GetComponent<WorldObjectAssociated>().GetWorldObject() != null ? GetComponent<WorldObjectAssociated>().GetWorldObject().GetGroup() : null;

            if (group == null && GetComponentInParent<GroupNetworkContainer>() != null)
            {
                group = GetComponentInParent<GroupNetworkContainer>().GetGroup();
            }

            InitIfNeeded();

            // In this branch the gamepad hint is not shown and base.OnHover is not called.
            if (!canGrab)
            {
                itemWorldDisplayer.ShowTo(Localization.GetLocalizedString("Ui_can_recolt_yet"), gameObject.transform.position, playerSource.gameObject.GetComponentInChildren<Camera>().gameObject);
                return ;
            }

            // With no group, or with names turned off, nothing is shown, but base.OnHover still
            // runs.
            if (group != null && showNameOnHover)
            {
                string newName = Readable.GetGroupName(group);
                itemWorldDisplayer.ShowTo(newName, gameObject.transform.position, playerSource.gameObject.GetComponentInChildren<Camera>().gameObject);
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", true);
            }

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Uses the static displayer without InitIfNeeded, so it depends on an earlier hover or
            // action having filled it.
            itemWorldDisplayer.Hide();
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", false);
            base.OnHoverOut();
        }

        public void SetShowNameOnHover(bool _show)
        {
            showNameOnHover = _show;
        }

        public void SetCanGrab(bool _canGrab)
        {
            canGrab = _canGrab;
        }

        public bool GetCanGrab()
        {
            return canGrab;
        }

        void InEditorVerifications()
        {

        }
    }
}
