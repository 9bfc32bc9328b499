// Stand-in for Unity Transport: a plain component holding the connection data (no sockets are opened).
using System;
using Unity.Netcode;
namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }

        internal int MaxConnectAttempts = 60;
        internal int ConnectTimeoutMS = 1000;
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
    }
}
