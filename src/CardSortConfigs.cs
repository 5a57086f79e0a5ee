/*
 * ApplyConfig adds a new T component to the card's GameObject and hands this config to it; each
 * call adds another component.
 */
using System;
using UnityEngine;

public abstract class CardSortConfig<T> : CardSortConfig where T : CardSortMethod
{
	public override void ApplyConfig(Card a_card)
	{
		T sort = a_card.gameObject.AddComponent<T>();
		sort.Config(this);
	}
}

public class CardSortConfigEvenlyDistribute : CardSortConfig<CardSortMethodEvenlyDistribute>
{
	public string GroupId;
	public bool Random = true;
}
