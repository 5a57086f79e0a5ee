/// <summary>
/// Fortune cards show their fortune title and other cards their own Title. A title with no key is
/// resolved against the fortune string library.
/// </summary>
public class FortuneTitleCardTemplateComponent : LabelCardTemplateComponent
{
    protected override IStringLibraryReader GetText(Card a_card)
    {
        FortuneCard fortuneCard = a_card as FortuneCard;
        if (fortuneCard != null)
        {
            return fortuneCard.GetFortuneTitle();
        }
        return a_card.Title;
    }

    protected override StringLibrary GetStringLibrary(Card a_card)
    {
        if (a_card.Title == null || !a_card.Title.HasKey)
        {
            return FortuneStringLibrary.Instance;
        }
        return base.GetStringLibrary(a_card);
    }
}
