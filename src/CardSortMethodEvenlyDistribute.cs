using Fentera.Data;
using UnityEngine;

/// <summary>
/// Marks a card to be spread evenly through its deck when the deck is sorted: the cards of one
/// group are placed one per equal slice of the deck, instead of wherever the shuffle put them.
/// With Random set, each card lands at a random place inside its slice; otherwise in the middle
/// of it.
/// </summary>
public class CardSortMethodEvenlyDistribute : CardSortMethod
{
	[SerializeField]
	private string m_groupId;

	[SerializeField]
	private bool m_random = true;

	public override string Info
	{
		get
		{
			return string.Format("Evenly distribute ({0}{1})", m_groupId, m_random ? ", random" : string.Empty);
		}
	}

	public string GroupId
	{
		get
		{
			return m_groupId;
		}
	}

	public bool Random
	{
		get
		{
			return m_random;
		}
	}

	public void Set(string a_groupId, bool a_random)
	{
		m_groupId = a_groupId;
		m_random = a_random;
	}

	public override void Config(CardSortConfig a_config)
	{
		CardSortConfigEvenlyDistribute config = a_config as CardSortConfigEvenlyDistribute;
		if (config != null)
		{
			Set(config.GroupId, config.Random);
		}
	}

	protected override void Load(CardSortMethodData a_data)
	{
		CardSortMethodEvenlyDistributeData data = (CardSortMethodEvenlyDistributeData)a_data;
		Set(data.GroupId, data.Random);
	}

	public override CardSortMethodData Save()
	{
		return new CardSortMethodEvenlyDistributeData
		{
			GroupId = m_groupId,
			Random = m_random
		};
	}
}
