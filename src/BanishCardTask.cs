/*
 * Action that banishes the task's card through Card.Banish and ends only when the banish callback
 * fires; with no card it ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;


[Name("Banish Card")]
[Category("Card")]
public class BanishCardTask : ActionTaskCard
{
    // Task overrides

    protected override void OnExecute()
    {
        Card card = Card;   
        if (card == null)
        {
            EndAction();
            return;
        }

        Card.DealData banishData = new Card.DealData
        {
            Card = card,
            Callback = OnBanish
        };

        global::Card.Banish(banishData);
    }

    // Private methods

    private void OnBanish(Card a_card, CardContainer a_container)
    {
        EndAction();
    }
}
