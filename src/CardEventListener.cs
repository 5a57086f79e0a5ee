/// <summary>
/// Listener on a card bound to card events (Fentera.CardEvent): the card's reactions to what
/// happens on the table. It adds nothing to EventListener.
/// </summary>
public class CardEventListener : Fentera.EventListener<Fentera.CardEvent>
{
}
