/*
 * Non-generic base for stat cards. It holds serialized card data and an icon name, a cached last
 * displayed integer value, and events raised when the stat updates or a change is shown.
 * Subclasses say whether the stat is active and how it is initialised.
 */
using UnityEngine;

using Fentera;

using Data = Fentera.Data;

public abstract class StatCard : Card
{
	public delegate void OnStatChangedDelegate( StatCard a_statCard );

	[SerializeField]
	private Data.CardData			m_cardData					= null;

	public override Data.CardData CardData							{ get { return m_cardData; } protected set { m_cardData = value; } }

	public override CardType CardType																	{ get { return CardType.Stat; } }

	[SerializeField]
	private string					m_iconName					= null;

	public string IconName																				{ get { return m_iconName; } }
	
	public OnStatChangedDelegate OnStatUpdated;

	public OnStatChangedDelegate OnStatChangeShown;

	public abstract bool IsStatActive																	{ get; }

	protected int LastStatValue																			{ get { return m_lastStatValue; } set { m_lastStatValue = value; } }

	private int						m_lastStatValue;

	public virtual string GetStatValueString()
	{
		return LastStatValue.ToString();
	}

	public abstract void InitStat();
}
