using System.Collections.Generic;

/// <summary>
/// Anything that leads to card set holders.
/// </summary>
public interface ICardSetHolderProxy
{
	IEnumerable<ICardSetHolder> GetCardSetHolders();
}
