/*
 * Mines an object over time and moves it into the player's backpack. OnAction starts the
 * multitool, the shared mining state and the animation. It also shrinks and spins the object on a
 * repeating coroutine and schedules FinishMining after the tool's mine time. Hovering out cancels
 * the schedule and records a stop time. FinishMining completes only while the start-to-stop gap
 * exceeds the mine time, then adds the WorldObject to the backpack or destroys the object. The
 * timing fields, player references and first-step flag are static and shared across all minable
 * instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class ActionMinable : Actionnable
    {
        static float timeMineStarted;
        static float timeMineStoped;
        static PlayerMainController playerSource;
        static PlayerAnimations playerAnimations;
        /// <summary>
        /// Each shrink step multiplies the scale by 0.94; after three steps the scale is about 0.83
        /// of the original.
        /// </summary>
        static float reduceRatio = 0.94f;
        static float reduceTime = 0.2f;
        /// <summary>
        /// Makes the first Reduce pass skip shrinking; it is reset to false when mining completes
        /// or hover ends.
        /// </summary>
        static bool firstReduceDelay = false;
        static ItemWorldDislpayer itemWorldDisplayer;
        bool _mining = false;

        void InitIfNeeded()
        {
            if (playerSource == null)
            {
                playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                playerAnimations = playerSource.GetAnimations();
                itemWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetItemWorldDisplayer();
            }
        }

        public override void OnAction()
        {
            if (GetComponent<WorldObjectAssociated>() == null)
                return;

            InitIfNeeded();

            if (playerSource.GetPlayerBackpack().GetInventory().IsFull())
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 1f);
                return;
            }

            timeMineStarted = Time.time;
            // Places the stop time 50 seconds before the start. The gap then starts at 50, so
            // FinishMining completes for any mine time under 50 unless a hover-out moves the stop
            // time.
            timeMineStoped = Time.time - 50;
            playerSource.GetMultitool().GetMultiToolMine().StartMining(gameObject, false);
            playerSource.GetPlayerShareState().StartMining(gameObject);
            StartCoroutine(Reduce(reduceTime));
            float mineTime = playerSource.GetMultitool().GetMultiToolMine().GetMineTime();
            // Calls FinishMining by name after the tool's current mine time.
            Invoke("FinishMining", mineTime);
            playerAnimations.AnimateRecolt(true);
            _mining = true;
        }

        IEnumerator Reduce(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            // Runs until StopAllCoroutines in FinishMining or OnHoverOut ends it.
            while (true)
            {
                if (firstReduceDelay)
                {
                    Vector3 lastScale = gameObject.transform.localScale;
                    // The int overload of Random.Range excludes its maximum, so each turn is
                    // between 90 and 179 degrees.
                    gameObject.transform.Rotate(0f, Random.Range(90, 180), 0f);
                    gameObject.transform.localScale = new Vector3(lastScale.x * reduceRatio, lastScale.y * reduceRatio, lastScale.z * reduceRatio);
                    if (this.gameObject.GetComponent<SphereCollider>() != null)
                    {
                        // Each step adds 0.06 to the collider radius while the scale shrinks.
                        this.gameObject.GetComponent<SphereCollider>().radius += 1f - reduceRatio;
                    }
                    if (this.gameObject.GetComponent<CapsuleCollider>() != null)
                    {
                        this.gameObject.GetComponent<CapsuleCollider>().radius += 1f - reduceRatio;
                    }
                }
                firstReduceDelay = true;
                yield return wait;
            }
        }

        void StopMining(bool miningComplete = false)
        {
            // Only acts if this instance started mining; _mining is cleared either way.
            if (_mining)
            {
                playerSource.GetMultitool().GetMultiToolMine().StopMining(miningComplete);
                playerSource.GetPlayerShareState().StopMining();
                itemWorldDisplayer.Hide();
                playerAnimations.AnimateRecolt(false);

                playerSource.GetMultitool().SetState(DataConfig.MultiToolState.Null);
                playerSource.GetMultitool().SetState(DataConfig.MultiToolState.Build);
            }
            _mining = false;
        }
        
        void FinishMining()
        {            
            // Stops the Reduce coroutine before the completion check.
            StopAllCoroutines();
            if (timeMineStarted - timeMineStoped > playerSource.GetMultitool().GetMultiToolMine().GetMineTime())
            {
                firstReduceDelay = false;
                StopMining(true);

                // If no WorldObject is attached, the object is destroyed instead of being added to
                // the inventory.
                if (GetComponent<WorldObjectAssociated>() != null && GetComponent<WorldObjectAssociated>().GetWorldObject()!= null)
                    InventoriesHandler.Instance.AddWorldObjectToInventory(GetComponent<WorldObjectAssociated>().GetWorldObject(), playerSource.GetPlayerBackpack().GetInventory());
                else
                    Destroy(gameObject);
            }
        }

        public override void OnHover()
        {
            WorldObjectAssociated worldObjectAssociated = GetComponent<WorldObjectAssociated>();
            if(worldObjectAssociated == null)
                return;

            InitIfNeeded();

            // Assumes the associated component already holds a WorldObject.
            string newName = Readable.GetGroupName(worldObjectAssociated.GetWorldObject().GetGroup());
            // Passes the player object rather than its camera as the display target.
            itemWorldDisplayer.ShowTo(newName, gameObject.transform.position, playerSource.gameObject);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Mine", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {

            // Recorded so a still pending FinishMining sees the mining as interrupted; it is also
            // cancelled, as a new mining started before it fires would reset the times.
            timeMineStoped = Time.time;
            CancelInvoke("FinishMining");
            StopAllCoroutines();
            firstReduceDelay = false;
            OnDestroy();
            base.OnHoverOut();
        }

        void OnDestroy()
        {
            // The label and hint are hidden only while hovered; StopMining always runs and does
            // nothing unless mining.
            if (_hovering)
            {
                itemWorldDisplayer.Hide();
                if(GamepadConfig.Instance!=null)
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Mine", false);
            }
            StopMining();
        }
    }
}
