using UnityEngine;

/// <summary>
/// A companion fighting at the player's side. Once spawned it is listed in
/// CombatManager.Companions and takes its health from its companion card; at cleanup the health
/// goes back onto the card.
/// </summary>
public class Companion : MonoBehaviour
{
	/// <summary>
	/// Which companion this is, from the CompanionRef beside its AIRef; None without one.
	/// </summary>
	public CompanionType CompanionType
	{
		get
		{
			AI ai = GetComponent<AI>();
			CompanionRef companionRef = ai != null && ai.Ref != null ? ai.Ref.GetComponent<CompanionRef>() : null;
			return companionRef != null ? companionRef.CompanionType : CompanionType.None;
		}
	}

	private CompanionCard Card
	{
		get
		{
			AI ai = GetComponent<AI>();
			return ai != null && ai.Spawner != null ? ai.Spawner.Card as CompanionCard : null;
		}
	}

	public void OnSpawned()
	{
		if (CombatManager.Instance != null && !CombatManager.Instance.Companions.Contains(this))
		{
			CombatManager.Instance.Companions.Add(this);
		}

		CompanionCard card = Card;
		if (card != null)
		{
			card.OnCompanionSpawned(GetComponent<AI>());
		}
	}

	public void OnCleanup()
	{
		CompanionCard card = Card;
		if (card != null)
		{
			card.OnCompanionCleanup(GetComponent<AI>());
		}
	}

	private void OnDestroy()
	{
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.Companions.Remove(this);
		}
	}
}
