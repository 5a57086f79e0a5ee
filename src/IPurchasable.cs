/// <summary>
/// Something the shop can buy or sell: its price in a currency.
/// </summary>
public interface IPurchasable
{
	int Value(ShopState.ShopCurrency a_currency);
}
