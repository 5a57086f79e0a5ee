/// <summary>
/// Label text is the fortune card's subtitle, and null for any other card.
/// </summary>
public class FortuneSubtitleCardTemplateComponent : LabelCardTemplateComponent
{
    protected override IStringLibraryReader GetText(Card a_card)
    {
        FortuneCard fortuneCard = a_card as FortuneCard;
        if (fortuneCard != null)
        {
            return fortuneCard.GetSubtitle();
        }
        return null;
    }
}
