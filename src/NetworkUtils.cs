/*
 * Builds Netcode ClientRpcParams that target the sender, everyone except the sender, or players
 * near a point, and finds the client nearest a position. Targets are written into two static
 * native buffers that are allocated once at load and disposed when the application quits. Every
 * returned params refers to one of these shared buffers, so the next call of the same kind
 * overwrites the targets of a params already returned. Use each result before building another.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public static class NetworkUtils
    {
        /// <summary>
        /// One-slot buffer reused by both GetSenderClientParams overloads.
        /// </summary>
        private static NativeArray<ulong> _singleClient;
        /// <summary>
        /// Reused by all three GetAllButSender methods and cleared at the start of each.
        /// </summary>
        private static NativeList<ulong> _clients;

        [RuntimeInitializeOnLoadMethod]
        static void OnStart()
        {
            Application.quitting += OnDestroy;
            // Uninitialized memory is acceptable because slot 0 is always written before a params
            // is returned.
            _singleClient = new NativeArray<ulong>(1, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _clients = new NativeList<ulong>(256, Allocator.Persistent); // 256 default but can be resized automatically
        }
        static void OnDestroy()
        {
            _singleClient.Dispose();
            _clients.Dispose();
            // Persistent allocations are not freed automatically, so they are disposed explicitly
            // on quit.
            Application.quitting -= OnDestroy;
        }

        public static ClientRpcParams GetSenderClientParams(ServerRpcParams serverRpcParams)
        {
            _singleClient[0] = serverRpcParams.Receive.SenderClientId;
            return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIdsNativeArray = _singleClient } };
        }
        public static ClientRpcParams GetSenderClientParams(ulong clientId)
        {
            _singleClient[0] = clientId;
            return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIdsNativeArray = _singleClient } };
        }

        public static ClientRpcParams GetAllButSenderClientParams(ulong senderId)
        {
            _clients.Clear();
            foreach (ulong clientExceptSenderId in NetworkManager.Singleton.ConnectedClientsIds)
            {
                if (clientExceptSenderId != senderId)
                    _clients.Add(clientExceptSenderId);
            }
            return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIdsNativeArray = _clients } };
        }
        public static ClientRpcParams GetAllButSenderClientParams(ServerRpcParams serverRpcParams, NetworkObject netObject = null)
        {
            _clients.Clear();
            ulong senderId = serverRpcParams.Receive.SenderClientId;
            foreach (ulong clientExceptSenderId in NetworkManager.Singleton.ConnectedClientsIds)
            {
                if (clientExceptSenderId != senderId)
                {
                    // When a netObject is given, clients that cannot see that object are also left
                    // out.
                    if((netObject == null || netObject.IsNetworkVisibleTo(clientExceptSenderId)))
                        _clients.Add(clientExceptSenderId);
                }
            }
            return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIdsNativeArray = _clients } };
        }
        public static ClientRpcParams GetAllButSenderClientParamsInRange(float range, ServerRpcParams serverRpcParams, GameObject origin = null)
        {
            PlayersManager playersManger = Managers.GetManager<PlayersManager>();
            PlayerMainController senderPlayerController = playersManger.GetOwnedPlayerController(serverRpcParams.Receive.SenderClientId);
            // Without an origin, distance is measured from the sender's own player.
            Vector3 originPosition = origin == null ? senderPlayerController.transform.position : origin.transform.position;
            var players = playersManger.playersControllers;

            _clients.Clear();
            foreach(PlayerMainController player in players)
            {
                // Comparing squared distances avoids a square root: a range of 10 is checked
                // against 100. The sender is excluded by controller, not by client id.
                if(player != senderPlayerController && math.distancesq(originPosition, (player).transform.position) < (range * range))
                    _clients.Add(player.OwnerClientId);
            }
            return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIdsNativeArray = _clients } };
        }

        public static ulong GetNearestClientId(Vector3 position)
        {
            PlayersManager playerManager = Managers.GetManager<PlayersManager>();
            List<PlayerMainController> players = playerManager.playersControllers;
            float minimumDistance = float.MaxValue;
            ulong nearestPlayerId = 0;
            foreach (PlayerMainController player in players)
            {
                // Controllers that are not spawned are ignored.
                if(player.IsSpawned)
                {
                    float distanceToPlayer = math.distancesq(position, player.transform.position);
                    // The strict comparison keeps the first of several equally near players.
                    if (distanceToPlayer < minimumDistance)
                    {
                        nearestPlayerId = player.OwnerClientId;
                        minimumDistance = distanceToPlayer;
                    }
                }
            }
            // Returns 0 when no spawned player exists.
            return nearestPlayerId;
        }
    }
}
