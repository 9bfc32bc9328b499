/*
 * Serializable host settings: the host player's name and the port to use.
 */
using System;

namespace SpaceCraft
{
    [Serializable]
    public class ServerConfiguration
    {
        public string hostPlayerName;
        public ushort hostPort;
    }
}
