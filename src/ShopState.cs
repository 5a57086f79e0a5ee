using UnityEngine;

/// <summary>
/// One state of the shop (buying or selling), kept on the shop's interface: the currency it deals
/// in and the texts of its nav bar and transaction button.
/// </summary>
public class ShopState : MonoBehaviour
{
	public enum ShopCurrency
	{
		Gold,
	}

	public enum StateType
	{
		Buy,
		Sell,
	}

	[SerializeField]
	private StateType m_type;

	[SerializeField]
	private ShopCurrency m_currency = ShopCurrency.Gold;

	[SerializeField]
	private StringLink m_buttonText = new StringLink();

	[SerializeField]
	private StringLink m_navbarText = new StringLink();

	public StateType Type { get { return m_type; } }

	public ShopCurrency Currency { get { return m_currency; } }

	public StringLink ButtonText { get { return m_buttonText; } }

	public StringLink NavbarText { get { return m_navbarText; } }
}
