/*
 * Adds a MeshCollider to the child mesh with the most vertices and switches between it and the
 * object's other colliders by player distance. The range is fixed in Start from the object's
 * scale. On each manager check, the mesh collider is enabled within range and the other colliders
 * beyond it. An unreadable mesh makes the component unregister and disable itself.
 */
using UnityEngine;
namespace SpaceCraft
{
    public class PerformancerCreateComplexMesh : Performancer
    {
        private MeshCollider complexMeshCollider;
        float disableIfPlayerIsFarerThan;

        private void Start()
        {
            disableIfPlayerIsFarerThan = Mathf.Max(gameObject.transform.localScale.x, gameObject.transform.localScale.y);
            disableIfPlayerIsFarerThan = Mathf.Max(disableIfPlayerIsFarerThan, gameObject.transform.localScale.z);
            // The range is 15 times the largest local scale axis; for example, scale (2, 4, 3)
            // gives 60.
            disableIfPlayerIsFarerThan *= 15;
            CreateColliderComplexMesh();
        }

        public override void CheckPerformancerConditions()
        {
            if (playerMainController == null)
                return;

            // Stays null when no child mesh has vertices or the chosen mesh was unreadable.
            if (complexMeshCollider == null)
                return;

            bool enableCollider = Vector3.Distance(playerMainController.gameObject.transform.position, gameObject.transform.position) <= disableIfPlayerIsFarerThan;

            complexMeshCollider.enabled = enableCollider;

            // The other colliders take the opposite state, so only one of the two sets is active
            // at a time.
            SetExistingCollidersStatus(!enableCollider);
        }

        private void CreateColliderComplexMesh()
        {
            if (complexMeshCollider == null)
            {
                GameObject complexMesh = null;
                int numberOfVertice = 0;

                //We take the largest mesh
                MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
                foreach (MeshFilter currentMeshFilter in meshFilters)
                {
                    // The strict comparison keeps the first of several equally large meshes.
                    if (currentMeshFilter.sharedMesh.vertexCount > numberOfVertice)
                    {
                        numberOfVertice = currentMeshFilter.sharedMesh.vertexCount;
                        complexMesh = currentMeshFilter.gameObject;
                    }
                }

                if (complexMesh != null)
                {
                    // An unreadable mesh is rejected, and the component removes itself from
                    // further checks.
                    if (!complexMesh.GetComponent<MeshFilter>().sharedMesh.isReadable)
                    {
                        Debug.Log("Mesh is not readable so cant be used in Create Complex Mesh : " + complexMesh.GetComponent<MeshFilter>().name + " (" + gameObject.name + ")", gameObject);
                        Debug.Log("Enable Read/Write on the mesh.", null);
                        Managers.GetManager<PerformancersManager>().RemovePerformancer(this);
                        this.enabled = false;
                        return;
                    }

                    complexMeshCollider = complexMesh.AddComponent<MeshCollider>();
                    complexMeshCollider.sharedMesh = complexMesh.GetComponent<MeshFilter>().sharedMesh;
                    complexMeshCollider.enabled = true;
                }
            }
        }

        private void SetExistingCollidersStatus(bool enabled)
        {
            // We set existing colliders
            Collider[] colliders = GetComponentsInChildren<Collider>();
            foreach (Collider currentCollider in colliders)
            {
                // Skips the generated collider, which CheckPerformancerConditions sets separately.
                if (currentCollider == complexMeshCollider)
                    continue;

                currentCollider.enabled = enabled;
            }
        }
    }
}
