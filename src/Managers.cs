/*
 * Finds manager components on objects tagged "Manager" and caches them by type. GetManager checks
 * the cache first, then the last-known list of tagged objects, then refreshes that list from the
 * scene once and tries again, returning null if the manager is still not found. A manager on a
 * networked object counts only after its NetworkObject has spawned, so early callers can get null
 * and need to retry.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public static class Managers
    {
        static GameObject[] managers;

        /// <summary>
        /// Maps each requested type to the component found for it; an entry whose object has been
        /// destroyed is skipped on lookup and overwritten on the next successful search.
        /// </summary>
        static Dictionary<System.Type, UnityEngine.Object> managersDictionnary;
        
        static Managers()
        {
            managersDictionnary = new Dictionary<System.Type, UnityEngine.Object>();
            UpdateManagers();
        }

        public static void UpdateManagers(bool clearCache = false)
        {
            managers = GameObject.FindGameObjectsWithTag("Manager");
            // Without clearCache, cached entries survive a refresh, and any that are still alive
            // are returned before the list is searched.
            if (clearCache)
            {
                managersDictionnary.Clear();
            }
        }

        public static T GetManager<T>() where T : UnityEngine.Object
        {
            System.Type type = typeof(T);

            if (managersDictionnary.TryGetValue(type, out UnityEngine.Object value))
            {
                // Unity's boolean test fails for destroyed objects, so a stale entry falls through
                // to a fresh search.
                if (value)
                {
                    return value as T;
                }
            }

            T returnManager = TryToFindManagerInList<T>();
            if (!object.Equals(returnManager, null))
            {
                return returnManager;
            }
            
            UpdateManagers();
            returnManager = TryToFindManagerInList<T>();
            if (!object.Equals(returnManager, null))
            {
                return returnManager;
            }

            return default;
        }

        static T TryToFindManagerInList<T>() where T : UnityEngine.Object
        {
            System.Type type = typeof(T);
            foreach (GameObject manager in managers)
            {
                if (manager)
                {
                    T returnManager = manager.GetComponent<T>();
                    if (returnManager != null)
                    {
                        // Objects without a NetworkObject qualify at once, while networked ones
                        // qualify only once spawned; the same call can therefore return null
                        // before spawn and the component after it.
                        if (manager.GetComponent<NetworkObject>() == null || manager.GetComponent<NetworkObject>().IsSpawned)
                        {
                            // Only the first matching object in the list is cached, so later
                            // tagged objects carrying the same component are never reached.
                            managersDictionnary[type] = returnManager;
                            return returnManager;
                        }
                    }
                }
            }
            return default;
        }
    }
}
