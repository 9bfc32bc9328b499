// Stand-in for Steamworks.NET's SteamManager and the Steam networking transport: there is no Steam client here (sign-in and store service, not rebuilt).
using UnityEngine;
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

namespace Netcode.Transports
{
    public class SteamNetworkingSocketsTransport : Unity.Netcode.NetworkTransport
    {
        public ulong ConnectToSteamID;
    }
}
