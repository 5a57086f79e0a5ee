using UnityEngine;

/// <summary>
/// The card table scene's root: its dice game, its pendulum and the table prop whose effects the
/// map and encounters trigger.
/// </summary>
public class CardTable : MonoBehaviour
{
	private static CardTable s_instance;

	[SerializeField] private DiceGame m_diceGame;
	[SerializeField] private Pendulum m_pendulum;
	[SerializeField] private AnimatedProp m_prop;

	public static CardTable Instance
	{
		get { return s_instance; }
	}

	public DiceGame DiceGame
	{
		get { return m_diceGame; }
	}

	public Pendulum Pendulum
	{
		get { return m_pendulum; }
	}

	public AnimatedProp Prop
	{
		get { return m_prop; }
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Refreshes the values shown on the enemy cards on the table (their costs depend on the
	/// challenge, e.g. at the campfire).
	/// </summary>
	public void UpdateEnemyCards()
	{
		foreach (SpawnerCard card in FindObjectsOfType<SpawnerCard>())
		{
			if (card.Team == TeamType.Enemy)
			{
				card.UpdateBBFields();
			}
		}
	}
}
