/*
 * Starts every meteo event in the list through MeteoHandler, in list order and within a single
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class TrailerAsteroid : MonoBehaviour
    {
        public List<MeteoEventData> meteoEvents;

        public void LaunchTrailerEvents()
        {
            foreach (var e in meteoEvents)
            {
                Managers.GetManager<MeteoHandler>().LaunchSpecificMeteoEvent(e);
            }
        }
    }
}
