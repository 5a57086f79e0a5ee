using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Something that can be targeted in combat. It knows its team, its health (through its
/// Destroyable) and who may attack it, and finds the targetables around it. Every enabled
/// targetable is listed in CombatManager.Targets.
/// </summary>
public class Targetable : MonoBehaviour
{
	[SerializeField] private TeamType m_initialTeam = TeamType.Enemy;
	[SerializeField] private Transform m_aimTransform;
	[SerializeField] private float m_radius = 0.5f;
	[SerializeField] private bool m_useRadiusInCombat = true;
	[SerializeField] private bool m_ignoreTargeting;

	private TeamType m_team;
	private bool m_hasTeam;
	private bool m_hidden;
	private AITarget m_aiTarget;
	private readonly BetterList<AIController> m_exclusiveAiAttackers = new BetterList<AIController>();

	/// <summary>
	/// The team the targetable starts on; setting it also moves it to that team.
	/// </summary>
	public TeamType InitialTeam
	{
		get { return m_initialTeam; }
		set
		{
			m_initialTeam = value;
			m_team = value;
			m_hasTeam = true;
		}
	}

	public TeamType Team
	{
		get
		{
			if (!m_hasTeam)
			{
				m_team = m_initialTeam;
				m_hasTeam = true;
			}
			return m_team;
		}
	}

	/// <summary>
	/// A hidden targetable is out of the fight for a while (vanished, teleporting): it is neither
	/// targeted nor attacked.
	/// </summary>
	public bool Hidden
	{
		get { return m_hidden; }
		set { m_hidden = value; }
	}

	public bool IgnoreTargeting { get { return m_ignoreTargeting || m_hidden; } }

	/// <summary>
	/// The point that attacks and line-of-sight checks aim at; the targetable's own transform when
	/// none is set.
	/// </summary>
	public Transform AimTransform { get { return m_aimTransform != null ? m_aimTransform : transform; } }

	public float Radius { get { return m_radius; } }

	public bool UseRadiusInCombat { get { return m_useRadiusInCombat; } }

	public Destroyable Destroyable { get { return GetComponent<Destroyable>(); } }

	public Controller Controller { get { return GetComponent<Controller>(); } }

	public AIController AIController { get { return GetComponent<AIController>(); } }

	/// <summary>
	/// The attack bookkeeping of the AIs fighting this targetable; made on first use.
	/// </summary>
	public AITarget AITarget
	{
		get
		{
			if (m_aiTarget == null)
			{
				m_aiTarget = GetComponent<AITarget>();
				if (m_aiTarget == null)
				{
					m_aiTarget = gameObject.AddComponent<AITarget>();
				}
			}
			return m_aiTarget;
		}
	}

	/// <summary>
	/// While not empty, only these AIs may attack this targetable.
	/// </summary>
	public BetterList<AIController> ExclusiveAiAttackers { get { return m_exclusiveAiAttackers; } }

	private void OnEnable()
	{
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.Targets.Add(this);
		}
	}

	private void OnDisable()
	{
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.Targets.Remove(this);
		}
	}

	/// <summary>
	/// Every team other than this targetable's own.
	/// </summary>
	public TeamType GetEnemyTeams()
	{
		return TeamType.All & ~Team;
	}

	public bool IsAlly(Targetable a_other)
	{
		return a_other != null && (a_other.Team & Team) != 0;
	}

	/// <summary>
	/// Whether this targetable may attack the other: it must be another, active, visible and living
	/// targetable on an enemy team.
	/// </summary>
	public bool CanAttack(Targetable a_other)
	{
		if (a_other == null || a_other == this || !a_other.isActiveAndEnabled || a_other.Hidden)
		{
			return false;
		}

		Destroyable destroyable = a_other.Destroyable;
		if (destroyable != null && destroyable.IsDead)
		{
			return false;
		}

		return (a_other.Team & GetEnemyTeams()) != 0;
	}

	/// <summary>
	/// True when nothing on the walkable ground stands between the two aim points.
	/// </summary>
	public bool LOS(Targetable a_other)
	{
		NavMeshHit hit;
		return !NavMesh.Raycast(AimTransform.position, a_other.AimTransform.position, out hit, NavMesh.AllAreas);
	}

	/// <summary>
	/// Distance on the ground plane between the two aim points, less the other's radius when it
	/// counts in combat.
	/// </summary>
	public float Distance(Targetable a_other)
	{
		return Mathf.Sqrt(Mathf.Max(0.0f, DistanceSq(a_other, AimTransform.position)));
	}

	public static float DistanceSq(Targetable a_other, Vector3 a_position)
	{
		return TargetUtils.DistanceSq(a_other, a_position);
	}

	/// <summary>
	/// Angle in degrees, on the ground plane, between this targetable's facing and the other.
	/// </summary>
	public float Angle(Targetable a_other)
	{
		return Angle(a_other, AimTransform.position, transform.forward);
	}

	/// <summary>
	/// Angle in degrees, on the ground plane, between a_direction and the line from a_position to
	/// the other's aim point.
	/// </summary>
	public static float Angle(Targetable a_other, Vector3 a_position, Vector3 a_direction)
	{
		Vector3 offset = a_other.AimTransform.position - a_position;
		offset.y = 0.0f;
		Vector3 direction = a_direction;
		direction.y = 0.0f;
		if (offset.sqrMagnitude <= 0.0f || direction.sqrMagnitude <= 0.0f)
		{
			return 0.0f;
		}
		return MathUtils.QuickAngle(direction.normalized, offset.normalized);
	}

	/// <summary>
	/// The other enabled targetables in the teams of the mask.
	/// </summary>
	public BetterList<Targetable> EnumerateAll(TeamType a_teamMask)
	{
		BetterList<Targetable> result = new BetterList<Targetable>();
		foreach (Targetable targetable in CombatManager.Instance.Targets)
		{
			if (targetable != this && (targetable.Team & a_teamMask) != 0)
			{
				result.Add(targetable);
			}
		}
		return result;
	}

	/// <summary>
	/// Those of EnumerateAll within the range on the ground plane and in line of sight.
	/// </summary>
	public BetterList<Targetable> EnumerateWithinRadiusLOS(float a_range, TeamType a_teamMask)
	{
		BetterList<Targetable> result = new BetterList<Targetable>();
		Vector3 position = AimTransform.position;
		float rangeSq = a_range * a_range;
		foreach (Targetable targetable in CombatManager.Instance.Targets)
		{
			if (targetable != this && (targetable.Team & a_teamMask) != 0 && DistanceSq(targetable, position) <= rangeSq && LOS(targetable))
			{
				result.Add(targetable);
			}
		}
		return result;
	}

	/// <summary>
	/// Those of EnumerateAll touched by an upright cylinder of the radius and height swept from
	/// this targetable's position along a_direction for a_distance.
	/// </summary>
	public BetterList<Targetable> EnumerateWithinCast(Vector3 a_direction, float a_distance, float a_radius, float a_height, TeamType a_teamMask)
	{
		BetterList<Targetable> result = new BetterList<Targetable>();
		Vector3 origin = transform.position;
		Vector3 direction = a_direction;
		direction.y = 0.0f;
		direction = direction.normalized;
		foreach (Targetable targetable in CombatManager.Instance.Targets)
		{
			if (targetable == this || (targetable.Team & a_teamMask) == 0)
			{
				continue;
			}

			Vector3 offset = targetable.transform.position - origin;
			if (offset.y < -targetable.Radius || offset.y > a_height)
			{
				continue;
			}
			offset.y = 0.0f;

			// Nearest point of the sweep to the target, then the distance across to it.
			float along = Mathf.Clamp(Vector3.Dot(offset, direction), 0.0f, a_distance);
			float across = (offset - direction * along).magnitude;
			if (across <= a_radius + (targetable.UseRadiusInCombat ? targetable.Radius : 0.0f))
			{
				result.Add(targetable);
			}
		}
		return result;
	}
}
