/*
 * Makes new world object ids by adding 20 × 10,000,000 to a random sub-id. Random.Range with ints
 * excludes its maximum, so ids fall in 201,000,000–209,999,998. It tries up to 10,000 candidates
 * and returns 0 if all are taken. Ids below 200,000,000 are treated as scene objects, so generated
 * ids never count as scene ids.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class WorldObjectsIdHandler
    {
    
        public static int GetNewWorldObjectIdForDb()
        {
            int prefix = 20;

            for (int i = 0; i < 10000; i++)
            {
                int id = prefix * 10000000 + GetNewWorldObjectSubId();
                // Without a WorldObjectsHandler instance, the first candidate is accepted
                // unchecked.
                if (WorldObjectsHandler.Instance == null || WorldObjectsHandler.Instance.GetWorldObjectViaId(id) == null)
                { 
                    return id;
                }
            }
            return 0;
        }


        private static int GetNewWorldObjectSubId()
        {
            return Random.Range(1000000, 9999999);
        }

        public static bool IsWorldObjectFromScene(int _worldObjectId)
        {
            return _worldObjectId - 200000000 < 0;
        }
    }
}
