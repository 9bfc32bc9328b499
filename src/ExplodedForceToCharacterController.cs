using UnityEngine;
using Unity.Mathematics;

namespace SpaceCraft
{
    [RequireComponent(typeof(ExplodedEvent))]
    public class ExplodedForceToCharacterController : MonoBehaviour
    {
        [SerializeField] private float _mass = 2f;
        [SerializeField] private float forceMultiplier = 200f;
        CharacterController _cc;
        private Vector3 impact = Vector3.zero;

        // Start is called before the first frame update
        private void Start()
        {
            _cc = GetComponentInParent<CharacterController>();
            GetComponent<ExplodedEvent>().OnExploded.AddListener((source, intensity, radius) =>
            {
                AddImpact(transform.position - source.transform.position, intensity * forceMultiplier);
            });
            // Stays disabled until an impact arrives, so Update costs nothing while idle.
            this.enabled = false;
        }

        // call this function to add an impact force:
        private void AddImpact(Vector3 dir, float force)
        {
            dir = math.normalize(dir);
            // A downward push is mirrored upward, since the ground would stop it anyway.
            if (dir.y < 0)
                dir.y = -dir.y; // reflect down force on the ground
            // Impacts add up; with intensity 1, force 200 over mass 2 gives a push of 100 units
            // per second.
            impact += dir * force / _mass;
            enabled = true;
        }

        // Update is called once per frame
        void Update()
        {
            // apply the impact force:
            if (math.length(impact) > 0.2f)
            {
                _cc.Move(impact * Time.deltaTime);

                // consumes the impact energy each cycle:
                impact = math.lerp(impact, Vector3.zero, 5 * Time.deltaTime);
            }
            else
            {
                // Below 0.2 the leftover push is dropped and the component turns itself off.
                enabled = false;
            }
        }
    }
}
