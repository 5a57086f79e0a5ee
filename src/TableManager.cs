using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The tables of cards that a reward names by id, one a kind: the cards of that kind that the
/// asset manager has loaded.
/// </summary>
public class TableManager
{
	private static readonly TableManager m_instance = new TableManager();

	public static TableManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public List<ModifierCard> ModifierTable
	{
		get
		{
			return AssetManager.Instance.Cards.Assets.OfType<ModifierCard>().ToList();
		}
	}

	public List<EncounterCard> EncounterTable
	{
		get
		{
			return AssetManager.Instance.Cards.Assets.OfType<EncounterCard>().ToList();
		}
	}
}
