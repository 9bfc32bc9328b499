/*
 * Reads and writes a save as one JSON object keyed by section name. WriteSections does a
 * read-modify-write: it parses the existing file, replaces only the given sections and rewrites
 * the whole file. Values go through Unity's JsonUtility and are then parsed into Newtonsoft
 * tokens, and enumerables become arrays of per-item objects. Every reader parses the full file
 * again and turns one section back into a new object, an existing object or a list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A save file is one JSON object in persistentDataPath/&lt;name&gt;.json, one section a line:
    /// {"gameState":{...},"worldState":{...},"worldObjects":[...],...}. A section is an object or a
    /// list of objects, each written with JsonUtility; sections are written and read by name.
    /// </summary>
    public static class JSONExport
    {
        /// <summary>
        /// Writers and readers must use these same keys for a section to round-trip.
        /// </summary>
        public const string SectionGameState = "gameState";
        public const string SectionWorldState = "worldState";
        public const string SectionWorldObjects = "worldObjects";
        public const string SectionInventories = "inventories";
        public const string SectionPlayerStates = "playerStates";
        public const string SectionStoryEvents = "storyEvents";
        public const string SectionTerrainLayers = "terrainLayers";
        public const string SectionProceduralInstances = "proceduralInstances";
        public const string SectionMessages = "messages";

        public static string GetSaveFilePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName + ".json");
        }

        public static bool SaveFileExists(string fileName)
        {
            return File.Exists(GetSaveFilePath(fileName));
        }

        /// <summary>
        /// planetId is set before writing so the new save records its planet. The old file is
        /// deleted first because WriteSections would otherwise keep the previous save's other
        /// sections.
        /// </summary>
        public static void CreateNewSaveFile(string fileName, JsonableGameState gameState, PlanetData planet)
        {
            gameState.planetId = planet.id;
            DeleteSaveFile(fileName);
            WriteSections(fileName, new Dictionary<string, object>
            {
                { SectionGameState, gameState },
                { SectionWorldState, new JsonableWorldState() },
            });
        }

        public static void DeleteSaveFile(string fileName)
        {
            // File.Delete does not throw when the file is missing.
            File.Delete(GetSaveFilePath(fileName));
        }

        /// <summary>
        /// Replaces the given sections in the save (created when missing) and keeps the others.
        /// </summary>
        public static void WriteSections(string fileName, Dictionary<string, object> sections)
        {
            // A missing file starts from an empty object. An existing file that is not valid JSON
            // throws here, and nothing is written.
            JObject save = SaveFileExists(fileName) ? ReadSaveFile(fileName) : new JObject();
            foreach (var section in sections)
            {
                // The indexer replaces an existing key in place or appends a new one at the end,
                // so section order is kept.
                save[section.Key] = ToToken(section.Value);
            }

            StringBuilder text = new StringBuilder("{");
            bool first = true;
            foreach (var property in save.Properties())
            {
                // Names are quoted and escaped by JsonConvert.ToString, and values are compact,
                // giving one section per line: {\n"gameState":{...},\n"worldState":{...}\n}.
                text.Append(first ? "\n" : ",\n").Append(JsonConvert.ToString(property.Name)).Append(':').Append(property.Value.ToString(Formatting.None));
                first = false;
            }
            File.WriteAllText(GetSaveFilePath(fileName), text.Append("\n}\n").ToString());
        }

        /// <summary>
        /// The section's JSON, or null when the save has no such section. Throws when the file is not valid JSON.
        /// </summary>
        public static string ReadSection(string fileName, string section)
        {
            JToken token = ReadSaveFile(fileName)[section];
            // An explicit JSON null counts as a missing section.
            return token == null || token.Type == JTokenType.Null ? null : token.ToString(Formatting.None);
        }

        public static T ReadSection<T>(string fileName, string section)
        {
            string json = ReadSection(fileName, section);
            // A missing section gives default, which is null for classes.
            return json == null ? default : JsonUtility.FromJson<T>(json);
        }

        /// <summary>
        /// Fills an existing object, which is the way to load into a ScriptableObject, since
        /// JsonUtility.FromJson cannot create one. Returns false and leaves the target untouched
        /// when the section is missing.
        /// </summary>
        public static bool ReadSectionOverwrite(string fileName, string section, object target)
        {
            string json = ReadSection(fileName, section);
            if (json != null)
            {
                JsonUtility.FromJsonOverwrite(json, target);
            }
            return json != null;
        }

        public static List<T> ReadSectionList<T>(string fileName, string section)
        {
            List<T> list = new List<T>();
            JToken token = ReadSaveFile(fileName)[section];
            // A missing or non-array section yields an empty list, never null.
            if (token is JArray array)
            {
                foreach (JToken item in array)
                {
                    // Each element is re-serialized and parsed on its own, because JsonUtility
                    // cannot read a top-level array.
                    list.Add(JsonUtility.FromJson<T>(item.ToString(Formatting.None)));
                }
            }
            return list;
        }

        private static JObject ReadSaveFile(string fileName)
        {
            return JObject.Parse(File.ReadAllText(GetSaveFilePath(fileName)));
        }

        private static JToken ToToken(object data)
        {
            // Strings are IEnumerable of chars, so they are excluded to avoid becoming arrays.
            // Nested lists recurse.
            if (data is IEnumerable list && !(data is string))
            {
                JArray array = new JArray();
                foreach (object item in list)
                {
                    array.Add(ToToken(item));
                }
                return array;
            }
            // Only what JsonUtility serializes reaches the file.
            return JToken.Parse(JsonUtility.ToJson(data));
        }
    }
}
