/*
 * Loads option objects that are stored as JSON in PlayerPrefs under their type name.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    public static class GameOptionsUtility
    {
        public static class GameOption
        {
            /// <summary>
            /// Starts from new T(), so fields missing from the saved JSON keep their defaults. When
            /// nothing is saved, the defaults are returned unchanged.
            /// </summary>
            public static T Get<T>() where T : new()
            {
                T option = new T();
                string json = PlayerPrefs.GetString(typeof(T).Name, "");
                if (json != "")
                {
                    JsonUtility.FromJsonOverwrite(json, option);
                }
                return option;
            }
        }

        [Serializable]
        public class GeneralOption
        {
            public int language = 0;
            public float brightness = 0f;
            public float shakeSensitivity = 1f;
        }
    }
}
