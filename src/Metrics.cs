/*
 * Gathers a snapshot of play data into MetricsData, turns every non-null property into a query
 * string and sends it as a GET request to the configured metrics address without waiting for the
 * reply.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace SpaceCraft
{
    public static class Metrics
    {
        private static string baseUrl => GameConfig.metricsUrl;
        private static bool disableMetrics = false;
    
        public static void CallPlayerMetrics()
        {
            MetricsData.uId = SystemInfo.deviceUniqueIdentifier;
            // Minutes since the game started, as text: 150 seconds gives "2.5".
            MetricsData.timePlayed = (Time.time / 60).ToString();
            MetricsData.v = Application.version;
            MetricsData.quality = QualitySettings.GetQualityLevel();
            MetricsData.playerPos = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.transform.position.ToString();
            MetricsData.constructions = WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count;
            MetricsData.crafts = CraftManager.GetTotalCraftedObjects();
            MakeCall(baseUrl + GetStringWithAllMetricsData());
        }

        public static string GetStringWithAllMetricsData()
        {
            PropertyInfo[] props = typeof(MetricsData).GetProperties();
            string result = "";
            foreach (PropertyInfo pi in props)
            {
                // Null properties, such as strings not yet set, are left out; each other one adds
                // "&name=value", for example "&quality=3".
                if (pi.GetValue(null) == null) continue;
            
                result += "&" + pi.Name + "=" + pi.GetValue(null).ToString();
            }
            return result;
        }

        private static void MakeCall(string url)
        {
            bool showCall = false;
            // In the editor, with showCall false, nothing is sent and only a log line is written;
            // in a build the request is skipped only when disableMetrics is set.
            if (disableMetrics || Application.isEditor && showCall == false)
            {
                if (Application.isEditor)
                    Debug.Log("Metrics are disabled");
                return;
            }
        
            if (Application.isEditor && showCall)
                Debug.Log("Metrics CALL + " + url);
        
            // The request is started and not awaited; its result is never read.
            UnityWebRequest.Get(url).SendWebRequest();
        }
    }
}
