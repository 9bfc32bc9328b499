/*
 * Save form of a story event, kept only by its id.
 */
using System;

namespace SpaceCraft
{
    [Serializable]
    public class JsonableStoryEvent
    {
        public string id;
    }
}
