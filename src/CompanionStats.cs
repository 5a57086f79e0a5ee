using UnityEngine;

/// <summary>
/// The health of a companion, kept on its card from fight to fight. Init gives it full health,
/// Apply hands it to the companion's AI when it spawns and Revert takes the AI's health back when
/// the fight is cleaned up. Save and Load keep it with the card's saved data.
/// </summary>
public class CompanionStats : MonoBehaviour
{
	[System.Serializable]
	public class Data
	{
		public float Health;
		public float MaxHealth;
	}

	[SerializeField] private float m_maxHealth = 100.0f;

	private CompanionHealthStat m_health;
	private CompanionMaxHealthStat m_maxHealthStat;

	public CompanionHealthStat Health
	{
		get
		{
			if (m_health == null)
			{
				m_health = GetComponent<CompanionHealthStat>();
				if (m_health == null)
				{
					m_health = gameObject.AddComponent<CompanionHealthStat>();
					m_health.Init(m_maxHealth);
				}
			}
			return m_health;
		}
	}

	public CompanionMaxHealthStat MaxHealth
	{
		get
		{
			if (m_maxHealthStat == null)
			{
				m_maxHealthStat = GetComponent<CompanionMaxHealthStat>();
				if (m_maxHealthStat == null)
				{
					m_maxHealthStat = gameObject.AddComponent<CompanionMaxHealthStat>();
					m_maxHealthStat.Init(new ModifiableFloat(m_maxHealth));
				}
			}
			return m_maxHealthStat;
		}
	}

	/// <summary>
	/// Back to the authored maximum, at full health.
	/// </summary>
	public void Init()
	{
		MaxHealth.Init(new ModifiableFloat(m_maxHealth));
		Health.Init(m_maxHealth);
	}

	public Data Save()
	{
		return new Data
		{
			Health = Health.Get(),
			MaxHealth = MaxHealth.BaseValue,
		};
	}

	public void Load(Data a_data)
	{
		MaxHealth.Init(new ModifiableFloat(a_data.MaxHealth));
		Health.Init(a_data.Health);
	}

	/// <summary>
	/// The spawned companion starts the fight with the card's maximum and current health.
	/// </summary>
	public void Apply(AI a_ai)
	{
		Destroyable destroyable = a_ai.GetComponent<Destroyable>();
		if (destroyable == null)
		{
			return;
		}

		destroyable.MaxHealth = new ModifiableFloat((float)MaxHealth.Get());
		destroyable.CurrentHealth = Health.Get();
	}

	/// <summary>
	/// The companion's health at the end of the fight goes back onto the card.
	/// </summary>
	public void Revert(AI a_ai)
	{
		Destroyable destroyable = a_ai.GetComponent<Destroyable>();
		if (destroyable == null)
		{
			return;
		}

		Health.Set(Mathf.Max(0.0f, destroyable.CurrentHealth));
	}
}
