using System;

namespace SpaceCraft
{
    /// <summary>
    /// A received message: the hash of its MessageData and whether it was read. Two messages are
    /// equal when their hashes are.
    /// </summary>
    public struct Message : IEquatable<Message>
    {
        public int hashCode;
        public bool isRead;

        public static explicit operator Message(int hashCode)
        {
            return new Message { hashCode = hashCode };
        }

        public bool Equals(Message other)
        {
            return hashCode == other.hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is Message other && Equals(other);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }
    }
}
