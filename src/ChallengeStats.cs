/// <summary>
/// What the player did over the current challenge: the totals of every fight's combat stats.
/// Init starts them afresh when a challenge starts.
/// </summary>
public class ChallengeStats
{
	private static ChallengeStats s_instance;

	private CombatStats.Data m_totals = new CombatStats.Data();

	public static ChallengeStats Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ChallengeStats();
			}
			return s_instance;
		}
	}

	public void Init()
	{
		m_totals = new CombatStats.Data();
	}

	/// <summary>
	/// Adds one fight's totals.
	/// </summary>
	public void AddCombatStats(CombatStats.Data a_combatStats)
	{
		m_totals.Kills += a_combatStats.Kills;
		m_totals.DamageDealt += a_combatStats.DamageDealt;
		m_totals.DamageTaken += a_combatStats.DamageTaken;
		m_totals.NumPoisonStacks += a_combatStats.NumPoisonStacks;
	}
}
