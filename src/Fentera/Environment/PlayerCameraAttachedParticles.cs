/*
 * Keeps a particle emitter following the player camera while its particles stay behind in the
 * world. Start switches the main simulation and force-over-lifetime to world space, so moving the
 * emitter does not drag live particles with it. Update then places the emitter at a fixed offset
 * from the camera, turned only by the camera's yaw. In the editor, a gizmo marks where the camera
 * sits relative to the emitter.
 */
using UnityEngine;

namespace Fentera.Environment {
    public class PlayerCameraAttachedParticles : MonoBehaviour {
        [SerializeField]
        private Vector3 m_offset = default;

        private void Start() {
            ParticleSystem particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem) {
                ParticleSystem.MainModule mainModule = particleSystem.main;
                mainModule.simulationSpace = ParticleSystemSimulationSpace.World;

                ParticleSystem.ForceOverLifetimeModule forceOverLifetime = particleSystem.forceOverLifetime;
                forceOverLifetime.space = ParticleSystemSimulationSpace.World;
            }
        }

        private void Update() {
            var cameraInstance = Fentera.Cameras.PlayerCamera.Instance;
            if ( cameraInstance ) {
                
                Transform cameraTransform = cameraInstance.transform;
                // Only the Y Euler angle is kept, so looking up or down or rolling never tilts the
                // emitter.
                Quaternion simSpaceRotation = Quaternion.Euler(new Vector3(0, cameraTransform.rotation.eulerAngles.y, 0f));
                // The offset is rotated by yaw, so an offset of (0, 10, 5) stays 10 above and 5
                // ahead of the camera whichever way it faces.
                var simSpacePosition = cameraTransform.position + simSpaceRotation * m_offset;

                transform.SetPositionAndRotation(simSpacePosition, simSpaceRotation);
            }
        }

        private void OnDrawGizmosSelected() {
            
            ParticleSystem particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem) {
                Gizmos.color = Color.green;
                // Subtracting the rotated offset inverts the placement done in Update, so the
                // sphere marks the camera position implied by the emitter's current pose.
                Gizmos.DrawSphere(transform.position - transform.rotation * m_offset, 1.0f);
                Gizmos.DrawLine(transform.position, transform.position - transform.rotation * m_offset);

                Gizmos.color = Color.blue;
                DrawArrow(transform.position - transform.rotation * m_offset, transform.forward * 4.0f, 1.0f, 20);
            }
        }

        /// <summary>
        /// Each head stroke takes the direction's look rotation, turns it 180 ± arrowHeadAngle
        /// degrees about Y, and applies that to forward, so both strokes point back along the
        /// shaft.
        /// </summary>
        public static void DrawArrow(Vector3 pos, Vector3 direction, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
            Gizmos.DrawRay(pos, direction);

            Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * new Vector3(0, 0, 1);
            Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * new Vector3(0, 0, 1);
            Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
            Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
        }
    }
}
