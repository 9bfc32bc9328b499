// Stand-in for Netcode for GameObjects: RPC attributes (inert: a call runs in place, as on a host), RPC params, the memcpy serialization marker.
using System;
using Unity.Collections;
namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public struct ClientRpcSendParams
    {
        public NativeArray<ulong>? TargetClientIdsNativeArray;
    }
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }

    public interface INetworkSerializeByMemcpy { }
}
