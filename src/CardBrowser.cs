using System;

/// <summary>
/// The deck builder's page browser: an AltCardBrowser that also reports when the deck refuses a
/// card chosen from it.
/// </summary>
public class CardBrowser : AltCardBrowser
{
    /// <summary>
    /// Raised by the deck mode when the deck is full and the chosen card cannot go in.
    /// </summary>
    public Action OnAddToDeckFailed;
}
