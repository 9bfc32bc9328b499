/*
 * Hurts the local active player whenever the sibling ExplodedEvent fires, by fullDamageQuantity
 * times intensity: the default 120 at intensity 0.5 removes 60 health.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(ExplodedEvent))]
    public class ExplodedDamages : MonoBehaviour
    {
        [SerializeField] private float fullDamageQuantity = 120f;

        private void Start()
        {
            GetComponent<ExplodedEvent>().OnExploded.AddListener((source, intensity, radius) =>
            {
                Managers.GetManager<PlayersManager>().GetActivePlayerController().GetGaugesHandler().AddHealth(-fullDamageQuantity * intensity);
            });
        }
    }
}
