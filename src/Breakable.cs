/*
 * Swaps an intact model for its broken version when Break is called or when the parent Destroyable
 * reports destruction; both start the same DoBreak coroutine. The coroutine disables any parent
 * nav mesh obstacle and waits one frame. It then copies local poses across transform pairs, shows
 * or spawns the broken object, and moves effect controllers and model attach nodes onto the broken
 * pieces. After hiding the intact object, it pushes each impulse body of the broken definition
 * using the parent Controller's last hit. Each pushed body is then handed to a static
 * OnBodyPrepare callback that every Breakable shares.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Linq;

//================================================================================

public class Breakable : MonoBehaviour
{
	/// <summary>
	/// Signature of the callback that receives each debris rigidbody after it has been pushed and
	/// moved under the debris parent.
	/// </summary>
	public delegate void RigidbodyDelegate(Rigidbody a_body);

	/// <summary>
	/// Maps an intact-model transform (Source) to its broken counterpart (Target); DoBreak copies
	/// Source's local position and rotation onto Target, and any pair missing either end is
	/// skipped.
	/// </summary>
	[System.Serializable]
	public class TransformPair
	{
		public Transform Source = null;
		public Transform Target = null;
	}

	/// <summary>
	/// Source holds effect controllers and a model attach node on the intact model, and DoBreak
	/// moves both to Target; any pair missing either end is skipped.
	/// </summary>
	[System.Serializable]
	public class EffectPair
	{
		public Transform Source = null;
		public Transform Target = null;
	}
	
	[SerializeField]
	private Transform m_unbroken = null;
	[SerializeField]
	private Transform m_broken = null;
	[SerializeField]
	private Transform m_brokenPrefab = null;
	[SerializeField]
	private TransformPair[] m_transformPairs = null;
	[SerializeField]
	private EffectPair[] m_effectPairs = null;
	/// <summary>
	/// Multiplies the hit effect's impulse strength; with strength 50 and the default 0.1, each
	/// body receives an impulse of length 5, since the direction is normalized and rotation keeps
	/// length.
	/// </summary>
	[SerializeField]
	private float m_impulseScale = 0.1f;
	
	/// <summary>
	/// Static, so one callback serves every Breakable at once.
	/// </summary>
	private static RigidbodyDelegate m_onBodyPrepare = null;

	public static RigidbodyDelegate OnBodyPrepare { get { return m_onBodyPrepare; } set { m_onBodyPrepare = value; } }

	/// <summary>
	/// Each of these looks the component up through ObjectUtils.GetParent on every access; DoBreak
	/// reads each one once into a local.
	/// </summary>
	public Destroyable Destroyable { get { return ObjectUtils.GetParent<Destroyable>(transform); } }
	private Controller Controller { get { return ObjectUtils.GetParent<Controller>(transform); } }
	private NavMeshObstacle NavMeshObstacle { get { return ObjectUtils.GetParent<NavMeshObstacle>(transform); } }
	
	/// <summary>
	/// Subscribes in Start so the parent Destroyable's destruction breaks this object; with no
	/// Destroyable found, only Break triggers it.
	/// </summary>
	private void Start()
	{
		Destroyable a_destroyable = Destroyable;
		if (a_destroyable)
		{
			a_destroyable.OnDestroyed += OnDestroyed;
		}
	}

	public void Break()
	{
		StartCoroutine(DoBreak());
	}
	
	private void OnDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
	{
		StartCoroutine(DoBreak());
	}

	IEnumerator DoBreak()
	{
		// disable navmesh obstacle
		NavMeshObstacle a_navMeshObstacle = NavMeshObstacle;
		if (a_navMeshObstacle != null)
		{	// NOTE: doing this for mobs against walls
			a_navMeshObstacle.enabled = false;
		}

		// wait a frame
		yield return null;
		
		// loop through all our transform pairs
		for (int i = 0; i < m_transformPairs.Length; i++)
		{
			// Poses are copied before the broken object is activated, so the pieces start where
			// their intact counterparts were.
			TransformPair a_transformPair = m_transformPairs[i];
			if (!a_transformPair.Source || !a_transformPair.Target)
			{
				continue;
			}
			
			a_transformPair.Target.localPosition = a_transformPair.Source.localPosition;
			a_transformPair.Target.localRotation = a_transformPair.Source.localRotation;
		}

		// initialize broken
		BreakableDefinition a_definition = null;
		
		// activate our broken object?
		if (m_broken != null)
		{
			// An existing broken child wins over the prefab, so at most one of the two is used.
			m_broken.gameObject.SetActive(true);
			a_definition = m_broken.GetComponent<BreakableDefinition>();
		}
		else if (m_brokenPrefab != null)
		{	// instantiate our broken prefab
			// The definition comes from whichever broken object was shown; it stays null when
			// neither is set, and that skips the impulse step below.
			Transform a_instantiate = ObjectUtils.Instantiate(m_brokenPrefab, gameObject.transform, true);
			a_definition = a_instantiate.GetComponent<BreakableDefinition>();
		}
		
		// get our controller
		Controller a_controller = Controller;
		if (a_controller != null)
		{
			// get our model
			Model a_model = a_controller.Model;
			if (a_model != null)
			{
				// loop through our effect pairs
				for (int i = 0; i < m_effectPairs.Length; i++)
				{
					// get our pair
					EffectPair a_pair = m_effectPairs[i];
					if (!a_pair.Source || !a_pair.Target)
					{
						continue;
					}

					// Every EffectController under Source is reparented to Target, so effects
					// attached to the intact part follow the broken piece.
					EffectController[] a_effectControllers = ObjectUtils.GetChildren<EffectController>(a_pair.Source).ToArray();
					foreach (var a_effectController in a_effectControllers)
					{
						a_effectController.transform.parent = a_pair.Target;
					}
					
					// update attaches
					a_model.UpdateAttachNode(a_pair.Source, a_pair.Target);
				}
			}
		}
		
		// deactivate our unbroken object?
		if (m_unbroken != null)
		{
			m_unbroken.gameObject.SetActive(false);
		}
		
		// kick broken objects?
		if (a_controller != null && a_definition != null)
		{
			// Runs only when both a Controller and a BreakableDefinition were found.
			Transform[] a_bodyTransforms = a_definition.GetBreakableImpulseBodies();
			
			if (a_bodyTransforms.Length > 0)
			{
				Vector3 a_impulse = Vector3.zero;

				// get last hit by effect impulse
				Hit a_lastHitBy = a_controller.LastHitBy;
				// With no effect on the last hit, the impulse stays zero, but bodies are still
				// pushed with it, reparented and handed to the callback.
				if (a_lastHitBy.Effect != null)
				{
					HitImpulse a_hitImpulse = a_lastHitBy.Effect.Impulse;
					Quaternion a_hitRotation = Quaternion.Euler(a_hitImpulse.Pitch, a_hitImpulse.Yaw, a_hitImpulse.Roll);

					Vector3 a_objectDirection = (transform.position - a_lastHitBy.Position);
					Vector3 a_hitDirection = a_objectDirection.normalized;

					// Mixes the hit's horizontal x and z with the vertical part of the unit vector
					// from the hit position to this object; e.g. direction (1,0,0) and a hit point
					// below gives a push along x tilted upward, which is renormalized, turned by
					// the effect's pitch, yaw and roll, and scaled.
					Vector3 a_objectDirection2 = new Vector3(a_lastHitBy.Direction.x, a_hitDirection.y, a_lastHitBy.Direction.z);
					
					a_hitDirection = a_objectDirection2.normalized;
					a_impulse = (a_hitRotation * a_hitDirection) * (a_hitImpulse.Strength * m_impulseScale);
				}
					
				// loop through our bodies which can be broken off
				GameObject a_debrisParent = new GameObject("Debris");
				Transform a_debrisParentTransform = a_debrisParent.transform;
				ObjectUtils.SetParent(a_debrisParentTransform, transform);
				
				for (int i = 0; i < a_bodyTransforms.Length; i++)
				{
					Transform a_breakableTransform = a_bodyTransforms[i];
					if (!a_breakableTransform)
					{
						continue;
					}
					
					Rigidbody a_body = a_breakableTransform.GetComponent<Rigidbody>();
					if (!a_body)
					{
						continue;
					}

					// Force goes in at the body's bounds point nearest the hit position, so an
					// off-centre hit adds spin as well as push.
					Vector3 a_forcePosition = a_body.ClosestPointOnBounds(a_lastHitBy.Position);
					a_body.AddForceAtPosition(a_impulse, a_forcePosition, ForceMode.Impulse);

					a_breakableTransform.parent = a_debrisParentTransform;

					if (m_onBodyPrepare != null)
					{
						m_onBodyPrepare(a_body);
					}
				}
			}
		}
	}
}
