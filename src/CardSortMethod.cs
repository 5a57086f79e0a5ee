/*
 * Rebuilds a card's sort behaviour from saved data by adding the component that matches the data's
 * type and passing the data to its Load; the base Config, Load and Save do nothing, and Save
 * returns null.
 */
using UnityEngine;
using Fentera.Data;

public abstract class CardSortMethod : MonoBehaviour
{
	public abstract string Info { get; }

	public virtual void Config(CardSortConfig a_config)
	{
	}

	public static void Load(Card a_card, CardSortMethodData a_data)
	{
		CardSortMethod sort = null;

		// Only CardSortMethodEvenlyDistributeData is recognised; any other data, or null, adds no
		// component and is ignored.
		if (a_data is CardSortMethodEvenlyDistributeData)
		{
			sort = a_card.gameObject.AddComponent<CardSortMethodEvenlyDistribute>();
		}

		if (sort != null)
		{
			sort.Load(a_data);
		}
	}

	protected virtual void Load(CardSortMethodData a_data)
	{
	}

	public virtual CardSortMethodData Save()
	{
		return null;
	}
}
