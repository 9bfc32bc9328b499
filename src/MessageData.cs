/*
 * Holds a message's fixed data as an asset: its string id, sender id and year sent; its hash comes
 * from the string id alone.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MessageData : ScriptableObject
    {
        public string stringId;
        public string senderId;
        public int yearSent;

        public int GetMessageHashCode()
        {
            return stringId.GetStableHashCode();
        }

        public string GetStringId()
        {
            return stringId;
        }

        public string GetSenderId()
        {
            return senderId;
        }

        public int GetYearSent()
        {
            return yearSent;
        }
    }
}
