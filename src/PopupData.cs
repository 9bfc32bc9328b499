/*
 * Holds the contents of one queued popup: icon, text, how long it stays up, and whether it may
 * replace a popup already showing.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PopupData
    {
        public Sprite icon;
        public string text;
        public float displayTime;
        /// <summary>
        /// When true, PopupsHandler hides an active popup and shows this one instead of waiting.
        /// </summary>
        public bool forceDisplayImmediate;

        public PopupData(Sprite _icon, string _text, float _displayTime, bool _forceDisplayImmediate = false)
        {
            icon = _icon;
            text = _text;
            displayTime = _displayTime;
            forceDisplayImmediate = _forceDisplayImmediate;
        }
    }
}
