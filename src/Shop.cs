using System;
using UnityEngine;

/// <summary>
/// The shop of an encounter. In its buy state the player pays the price of a card (times the buy
/// multiplier, rounded up) in gold, if they have it; in its sell state they are paid the price
/// (times the sell multiplier, rounded down). The states, with their texts, are those on the
/// shop's interface; the shop starts in its buy state.
/// </summary>
public class Shop
{
	public class ShopData
	{
		public float BuyMultiplier = 1f;
		public float SellMultiplier = 1f;
	}

	private ShopData m_data;
	private ShopState m_activeState;

	public Shop(ShopData a_data)
	{
		m_data = a_data;
		SetActivateState(ShopState.StateType.Buy);
	}

	public ShopState ActiveState { get { return m_activeState; } }

	public void SetActivateState(ShopState.StateType a_type)
	{
		foreach (ShopState state in UIShop.Instance.GetComponentsInChildren<ShopState>(true))
		{
			if (state.Type == a_type)
			{
				m_activeState = state;
				return;
			}
		}
	}

	/// <summary>
	/// What a_item costs or fetches in the active state.
	/// </summary>
	public int GetPrice(IPurchasable a_item)
	{
		int value = a_item.Value(m_activeState.Currency);
		if (m_activeState.Type == ShopState.StateType.Buy)
		{
			return Mathf.CeilToInt(value * m_data.BuyMultiplier);
		}
		return Mathf.FloorToInt(value * m_data.SellMultiplier);
	}

	/// <summary>
	/// A purchasable item can always be sold, and bought while the player has its price.
	/// </summary>
	public bool CanTransact(IPurchasable a_item)
	{
		if (a_item == null)
		{
			return false;
		}

		if (m_activeState.Type == ShopState.StateType.Buy)
		{
			return Player.Instance.Gold.Get() >= GetPrice(a_item);
		}
		return true;
	}

	/// <summary>
	/// Takes the price of a_item from the player's gold, or pays it to them, and calls a_callback
	/// once the gold has changed.
	/// </summary>
	public void ApplyTransaction(IPurchasable a_item, Action a_callback)
	{
		int price = GetPrice(a_item);
		int gold = Player.Instance.Gold.Get();
		int newGold = m_activeState.Type == ShopState.StateType.Buy ? gold - price : gold + price;

		Player.Instance.Gold.Set(newGold, a =>
		{
			if (a_callback != null)
			{
				a_callback();
			}
		}, null);
	}

	public IStringLibraryReader GetButtonText()
	{
		return m_activeState.ButtonText;
	}

	public IStringLibraryReader GetNavbarText()
	{
		return m_activeState.NavbarText;
	}
}
