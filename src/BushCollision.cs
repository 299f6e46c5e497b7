using UnityEngine;

[ExecuteAlways]
public class BushCollision : MonoBehaviour {
    public ParticleSystem LeafParticles;
    public float EmissionRate = 0.1f;

    public float ForwardOffset = 0f;
    public float HeightOffset = 0f;

    RoundedCube roundedCube;
    BoxCollider boxCollider;
    float emissionTimer = 0f;


    void Start()
    {
        roundedCube = GetComponent<RoundedCube>();
        boxCollider = GetComponent<BoxCollider>();
    }


    private void SpawnLeafParticles(Vector3 spawnPosition, Vector3 playerPosition) {
        // Angle of the particle spawner
        Quaternion rotation = Quaternion.LookRotation(playerPosition - spawnPosition);

        ParticleSystem newParticles = Instantiate(LeafParticles,
                                                    spawnPosition,
                                                    rotation);
        // Forward and up offsets
        newParticles.transform.Translate(Vector3.forward * ForwardOffset);
        newParticles.transform.Translate(Vector3.up * HeightOffset);
    }

    void Update() {
        if (emissionTimer >= 0) {
            emissionTimer -= Time.deltaTime;
            return;
        }
        emissionTimer = 0;
    }

    /// <summary>
    /// A burst happens only when the timer has run out, at zero or below. Each burst resets the
    /// timer to EmissionRate seconds, and Update counts it down.
    /// </summary>
    public void OnPlayerControllerHit(ControllerColliderHit hit) {
        if (emissionTimer > 0) {
            return;
        }
        emissionTimer = EmissionRate;
        SpawnLeafParticles(hit.point, hit.controller.transform.position);
    }

    private void OnDrawGizmos() {
        // Update collider size to that of the mesh
        if (roundedCube != null && boxCollider != null) {
            // This keeps the collider matching the box size given to RoundedCube, not the rounded
            // mesh bounds.
            boxCollider.size = roundedCube.Size;
        }
    }
    
}
