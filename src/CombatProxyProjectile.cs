using UnityEngine;

/// <summary>
/// A projectile in flight, as the fight sees it: listed in CombatManager.Projectiles while
/// enabled, so AIs can hold back their attacks while an ally's shot is on its way. It expires
/// once its lifetime has passed and is destroyed then.
/// </summary>
public class CombatProxyProjectile : MonoBehaviour
{
	[SerializeField] private bool m_blocksAI = true;
	[SerializeField] private float m_lifetime = 5.0f;

	private float m_expireTime;

	/// <summary>
	/// Whether AIs of the shooter's side wait for this projectile before attacking.
	/// </summary>
	public bool BlocksAI { get { return m_blocksAI; } }

	/// <summary>
	/// The attack the projectile carries, its Source being the shooter: the effect container on
	/// the projectile unless its launcher sets another.
	/// </summary>
	public ICombatEffectContainer Effect { get; set; }

	/// <summary>
	/// Set once the projectile has been turned back at its shooter's side.
	/// </summary>
	public bool IsReflected { get; set; }

	public bool IsExpiring { get { return Time.time >= m_expireTime; } }

	private void Awake()
	{
		Effect = GetComponent<ICombatEffectContainer>();
	}

	private void OnEnable()
	{
		m_expireTime = Time.time + m_lifetime;
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.Projectiles.Add(this);
		}
	}

	private void OnDisable()
	{
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.Projectiles.Remove(this);
		}
	}

	private void Update()
	{
		if (IsExpiring)
		{
			Destroy(gameObject);
		}
	}
}
