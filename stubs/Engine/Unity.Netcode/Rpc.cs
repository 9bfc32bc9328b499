// Stand-in for Netcode for GameObjects: RPC attributes (inert: a call runs in place, as on a host), RPC params, serialization interfaces.
using System;
using Unity.Collections;
namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ServerRpcSendParams { }
    public struct ServerRpcParams
    {
        public ServerRpcSendParams Send;
        public ServerRpcReceiveParams Receive;
    }

    public struct ClientRpcSendParams
    {
        public NativeArray<ulong>? TargetClientIdsNativeArray;
    }
    public struct ClientRpcReceiveParams { }
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
        public ClientRpcReceiveParams Receive;
    }

    public interface INetworkSerializeByMemcpy { }
    public interface IReaderWriter
    {
        bool IsReader { get; }
        bool IsWriter { get; }
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        public bool IsReader => false;
        public bool IsWriter => true;
        public void SerializeValue(ref string s, bool oneByteChars = false) { }
        public void SerializeValue<T>(ref T value) { }
        public void SerializeValue<T>(ref T[] value) { }
        public void SerializeNetworkSerializable<T>(ref T value) where T : INetworkSerializable, new() { }
    }
}
