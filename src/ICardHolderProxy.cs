using System.Collections.Generic;

/// <summary>
/// Anything that leads to card holders (and to further proxies) without holding cards itself.
/// </summary>
public interface ICardHolderProxy
{
	IEnumerable<ICardHolder> GetCardHolders();

	IEnumerable<ICardHolderProxy> GetCardHolderProxies();
}
