/*
 * Picks and launches story events on the server and tells clients about them. On the server, or
 * with no NetworkManager, a coroutine periodically draws random candidates from availableEvents
 * and launches the first that passes its stage window, chance roll, repeat rule and prerequisites.
 * manualEvents are only launched through LaunchSpecificStoryEventEvent. Launched events are
 * recorded as stable hashes of their ids in a replicated NetworkList, which SetTriggeredEvents
 * fills from saved data and GetTriggeredStoryEvents maps back to assets. Registered GameEvent
 * listeners are notified on the server directly and on clients through a ClientRpc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class StoryEventsHandler : NetworkBehaviour
    {
        [Tooltip("Try to launch an event X times per hour")]
        public float eventsTryEveryHour;
        [Tooltip("Try to launch an event every second (only in editor)")]
        public bool testEventsOnEditor;

        [Tooltip("Events that can be triggered randomly")]
        public List<StoryEventData> availableEvents;
        [Tooltip("Events that wont trigger randomly")]
        public List<StoryEventData> manualEvents;
        private WorldUnitsHandler _worldUnitsHandler;

        /// <summary>
        /// Hashes of launched event ids; repeatable events add a new entry on every launch, so a
        /// hash can appear more than once.
        /// </summary>
        private NetworkList<int> _triggeredStoryEvents;

        private bool _inited;
        private void Awake()
        {
            // Built in Awake so the network list exists before the object spawns and before
            // SetTriggeredEvents writes to it.
            _triggeredStoryEvents = new NetworkList<int>();
        }

        void Start()
        {
            // The default of two tries per hour gives an 1800-second interval; the editor test
            // value of 3600 gives one second.
            if (eventsTryEveryHour == 0) eventsTryEveryHour = 2;
            
            if(testEventsOnEditor && Application.isEditor)
                eventsTryEveryHour = 3600f; // Test every second

            // Only the server, or a session without a NetworkManager, runs the random picker.
            if (NetworkManager.Singleton == null || NetworkManager.Singleton.IsServer)
            {
                StartCoroutine(TryToLaunchAnEvent(3600f / eventsTryEveryHour));
            }
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("StoryEventsHandler: Network Spawn!");
        }

        private IEnumerator TryToLaunchAnEvent(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                yield return wait;

                if (Application.isEditor)
                    Debug.Log("Try to launch Story Event");

                TryToLaunchAnEventLogic();
            }
        }

        private void TryToLaunchAnEventLogic()
        {
            if (_worldUnitsHandler == null)
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

            // Nothing is tried until world units are initialized, and that try is skipped until
            // the next interval.
            if (_worldUnitsHandler == null || _worldUnitsHandler.AreUnitsInited() == false)
                return;

            // Each try draws without replacement from a copy of availableEvents, so it examines at
            // most min(count, 200) candidates and never draws a rejected one again.
            var MAX_TIM_TRY = 200;
            var availableList = new List<StoryEventData>(availableEvents);

            for (var i = 0; i < MAX_TIM_TRY; i++)
            {
                if (availableList.Count < 1)
                    break;

                var randomIndex = UnityEngine.Random.Range(0, availableList.Count);
                var tmpStoryEvent = availableList[randomIndex];

                // The stage window and chance roll are checked before the repeat rule and
                // prerequisites; failing any check discards the candidate, and the first success
                // ends the try.
                if (_worldUnitsHandler.IsWorldValuesAreBetweenStages(tmpStoryEvent.GetStoryEventStartTerraformStage(),
                        tmpStoryEvent.GetStoryEventStopTerraformStage()) &&
                    tmpStoryEvent.GetChanceToAppear() > UnityEngine.Random.Range(0, 100))
                {
                    if (tmpStoryEvent.CanBeTriggeredMultipleTimes() || EventHasBeenTriggered(tmpStoryEvent) == false)
                    {
                        if (EventsHasBeenTriggered(tmpStoryEvent.GetOnlyIfAllHaveTriggered()) && GroupsRequirementsMet(tmpStoryEvent.GetOnlyIfGroupsConstructed()))
                        {
                            LaunchSpecificStoryEventEvent(tmpStoryEvent);
                            break;
                        }
                    }
                }

                availableList.RemoveAt(randomIndex);
            }
        }

        public bool GetHasInitedStoryEvent()
        {
            // The server counts as ready only after SetTriggeredEvents has run; a client counts as
            // ready once spawned, since the list reaches it through replication.
            return (IsServer && _inited) || (!IsServer && IsSpawned);
        }

        [ServerRpc(RequireOwnership = false)]
        private void LaunchSpecificStoryEventEventServerRpc(int eventHash)
        {
            var eventData = GetStoryEventDataViaHash(eventHash);
            LaunchSpecificStoryEventEvent(eventData);
        }

        public void LaunchSpecificStoryEventEvent(StoryEventData storyEventData)
        {
            // Events are identified across the network by the stable hash of their id, not by
            // object reference.
            var hash = storyEventData.id.GetStableHashCode();
            if (IsServer == false)
            {
                // Clients send only the hash; the server resolves it against its own lists and
                // runs this method again.
                LaunchSpecificStoryEventEventServerRpc(hash);
                return;
            }

            // Non-repeatable events already in the list are ignored here too, so manual launches
            // respect the once-only flag.
            if (storyEventData.CanBeTriggeredMultipleTimes() == false && _triggeredStoryEvents.Contains(hash))
                return;
            
            _triggeredStoryEvents.Add(hash);

            if (Application.isEditor)
                Debug.Log("Launch Story Event : " + storyEventData.id);

            var messageData = storyEventData.GetStoryEventMessageDataStart();
            if (messageData != null)
                Managers.GetManager<MessagesHandler>().AddNewReceivedMessage(messageData, true);

            var meteoEventData = storyEventData.GetStoryMeteoEvent();
            if (meteoEventData != null)
                Managers.GetManager<MeteoHandler>().QueueMeteoEvent(meteoEventData);

            // Local listeners are notified here. The ClientRpc below does the same on non-server
            // peers, and its IsServer check keeps a host from notifying twice.
            foreach (var gameEvent in _registeredGameEvent) 
                gameEvent.AnEventHasBeenTriggered(storyEventData);

            AnEventHasBeenTriggeredClientRpc(storyEventData.id.GetStableHashCode());

            if (storyEventData.GetUnlockGroupOnReceive() != null)
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(storyEventData.GetUnlockGroupOnReceive().id), false, true);
        }

        [ClientRpc]
        private void AnEventHasBeenTriggeredClientRpc(int eventDataHash)
        {
            StoryEventData storyEventData = null;
            if (IsServer == false)
            {
                storyEventData = GetStoryEventDataViaHash(eventDataHash);
                foreach (var gameEvent in _registeredGameEvent) 
                    gameEvent.AnEventHasBeenTriggered(storyEventData);
            }
        }
        private List<GameEvent> _registeredGameEvent = new();
        
        /// <summary>
        /// Duplicate registrations are ignored, so each listener is notified once per event.
        /// </summary>
        public void RegisterGameEvent(GameEvent gameEvent)
        {
            if(_registeredGameEvent.Contains(gameEvent) == false)
                _registeredGameEvent.Add(gameEvent);
        }
        
        public void UnRegisterGameEvent(GameEvent gameEvent)
        {
            if(_registeredGameEvent.Contains(gameEvent))
                _registeredGameEvent.Remove(gameEvent);
        }

        public void SetTriggeredEvents(List<StoryEventData> triggeredEvents)
        {
            // Appends to the existing list without clearing it, then marks the server as inited.
            foreach (var t in triggeredEvents)
            {
                _triggeredStoryEvents.Add(t.id.GetStableHashCode());
            }

            _inited = true;
        }

        public List<StoryEventData> GetTriggeredStoryEvents()
        {
            var triggeredEvents = new List<StoryEventData>();

            // Each stored hash is mapped back to its asset, so duplicate hashes give duplicate
            // entries and an unknown hash gives a null entry.
            foreach (var eventHash in _triggeredStoryEvents)
            {
                triggeredEvents.Add(GetStoryEventDataViaHash(eventHash));
            }

            return triggeredEvents;
        }

        public StoryEventData GetStoryEventDataViaId(string id)
        {
            // availableEvents is searched before manualEvents and the first matching id wins;
            // returns null when neither list has it.
            foreach (var availableEvent in availableEvents)
            {
                if (availableEvent.id == id)
                    return availableEvent;
            }

            foreach (var manualEvent in manualEvents)
            {
                if (manualEvent.id == id)
                    return manualEvent;
            }

            return null;
        }

        public StoryEventData GetStoryEventDataViaHash(int hash)
        {
            foreach (var availableEvent in availableEvents)
            {
                if (availableEvent.id.GetStableHashCode() == hash)
                    return availableEvent;
            }

            foreach (var manualEvent in manualEvents)
            {
                if (manualEvent.id.GetStableHashCode() == hash)
                    return manualEvent;
            }

            return null;
        }

        private bool EventsHasBeenTriggered(List<StoryEventData> storyEventsData)
        {
            // An empty prerequisite list counts as satisfied.
            foreach (var storyEventData in storyEventsData)
            {
                if (EventHasBeenTriggered(storyEventData) == false)
                    return false;
            }

            return true;
        }
        
        public bool EventHasBeenTriggered(StoryEventData storyEventData)
        {
            if(_triggeredStoryEvents != null)
            {
                foreach (var eventHash in _triggeredStoryEvents)
                {
                    // Linear scan that compares each stored hash with this event's id hash.
                    if (eventHash == storyEventData.id.GetStableHashCode())
                        return true;
                }
            }

            return false;
        }

        private bool GroupsRequirementsMet(List<GroupDataConstructible> groupsConstructibleRequired)
        {
            // Every required group must already be constructed; an empty list passes.
            foreach (var groupConstructible in groupsConstructibleRequired)
            {
                if (WorldObjectsHandler.Instance.HasConstructedGroup(groupConstructible) == false)
                    return false;
            }

            return true;
        }
    }
}
