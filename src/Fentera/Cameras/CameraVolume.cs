/*
 * Marks a trigger box where the player's camera framing is limited. While a collider belonging to
 * a PlayerController is inside, the volume is in PlayerCamera.Instance.CameraVolumes. It is taken
 * out on exit or when disabled. It exposes a forward direction with distance and horizontal and
 * vertical angle limits around it, and draws them as gizmos when selected.
 */
using UnityEngine;

namespace Fentera.Cameras
{
	[RequireComponent(typeof(BoxCollider))]
	public class CameraVolume : MonoBehaviour
	{
		public Vector3 Forward { get { return m_forward; } }
		public float MinDistance { get { return m_minDistance; } }
		public float MaxDistance { get { return m_maxDistance; } }
		public float MinHorizontalDegrees { get { return m_minHorizontalDegrees; } }
		public float MaxHorizontalDegrees { get { return m_maxHorizontalDegrees; } }
		public float MinVerticalDegrees { get { return m_minVerticalDegrees; } }
		public float MaxVerticalDegrees { get { return m_maxVerticalDegrees; } }

		[SerializeField] private Vector3 m_forward = Vector3.forward;
		[SerializeField, Range(0f, 50f)] private float m_minDistance = 5f;
		[SerializeField, Range(0f, 50f)] private float m_maxDistance = 15f;
		[SerializeField, Range(-90f, 0f)] private float m_minHorizontalDegrees = -20f;
		[SerializeField, Range(0f, 90f)] private float m_maxHorizontalDegrees = 20f;
		[SerializeField, Range(-45f, 0f)] private float m_minVerticalDegrees = -5f;
		[SerializeField, Range(0f, 45f)] private float m_maxVerticalDegrees = 5f;


		private void Awake()
		{
			// By default the game shouldn't have the box colliders.
			GetComponent<BoxCollider>().isTrigger = true;

			// Make sure all volumes are on the proper layer, for the raycasting.
			gameObject.layer = LayerMask.NameToLayer("Camera");
		}


		/// <summary>
		/// Entries happen only while a PlayerCamera exists; with none present, nothing is recorded.
		/// </summary>
		private void OnTriggerEnter(Collider a_other)
		{
			if (!IsPlayer(a_other))
				return;

			if (PlayerCamera.Instance != null)
			{
				PlayerCamera.Instance.CameraVolumes.Add(this);
			}
		}


		private void OnTriggerExit(Collider a_other)
		{
			if (!IsPlayer(a_other))
				return;

			if (PlayerCamera.Instance != null)
			{
				PlayerCamera.Instance.CameraVolumes.Remove(this);
			}
		}


		/// <summary>
		/// Removing on disable stops a volume switched off while the player is inside from staying
		/// in the list.
		/// </summary>
		private void OnDisable()
		{
			if (PlayerCamera.Instance != null)
			{
				PlayerCamera.Instance.CameraVolumes.Remove(this);
			}
		}


		/// <summary>
		/// A collider counts as the player when ObjectUtils.GetParent finds a PlayerController from
		/// its transform.
		/// </summary>
		private bool IsPlayer(Collider a_collider)
		{
			PlayerController playerController = ObjectUtils.GetParent<PlayerController>(a_collider.transform);
			return playerController != null;
		}


		/// <summary>
		/// Gizmos.matrix is reset to identity, so m_forward is drawn as a world-space direction,
		/// not rotated by this transform. A white line runs to the near-distance point and a red
		/// line runs on to the far one. Four white rays of max distance show the angle limits.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			Quaternion rotation = Quaternion.LookRotation(m_forward);

			Quaternion yawMaxRotation = Quaternion.Euler(new Vector3(0, m_minHorizontalDegrees, 0));
			Quaternion yawMinRotation = Quaternion.Euler(new Vector3(0, m_maxHorizontalDegrees, 0));

			Quaternion pitchMaxRotation = Quaternion.Euler(new Vector3(m_minVerticalDegrees, 0, 0));
			Quaternion pitchMinRotation = Quaternion.Euler(new Vector3(m_maxVerticalDegrees, 0, 0));

			Vector3 origin = transform.position;

			Vector3 minDistancePoint = origin + (m_forward * m_maxDistance);
			Vector3 maxDistancePoint = origin + (m_forward * m_minDistance);

			// LookRotation turns the local yaw and pitch offsets into m_forward's frame before
			// each ray is scaled to m_maxDistance.
			Vector3 yawMinPoint = origin + (rotation * yawMaxRotation * Vector3.forward * m_maxDistance);
			Vector3 yawMaxPoint = origin + (rotation * yawMinRotation * Vector3.forward * m_maxDistance);

			Vector3 pitchMinPoint = origin + (rotation * pitchMaxRotation * Vector3.forward * m_maxDistance);
			Vector3 pitchMaxPoint = origin + (rotation * pitchMinRotation * Vector3.forward * m_maxDistance);

			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.color = Color.white;
			Gizmos.DrawSphere(origin, 1f);

			Gizmos.color = Color.white;
			Gizmos.DrawLine(origin, maxDistancePoint);

			Gizmos.color = Color.red;
			Gizmos.DrawLine(maxDistancePoint, minDistancePoint);

			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(maxDistancePoint, 0.5f);
			Gizmos.DrawSphere(minDistancePoint, 0.5f);

			Gizmos.color = Color.white;
			Gizmos.DrawLine(origin, yawMinPoint);
			Gizmos.DrawLine(origin, yawMaxPoint);
			Gizmos.DrawLine(origin, pitchMinPoint);
			Gizmos.DrawLine(origin, pitchMaxPoint);


		}
	}
}
