/*
 * Supplies the description text and its format parameters for a fortune card's label. Precedence
 * is a subtitle that has a key, then the fortune task's description with its parameters, then the
 * Equipment string when the card has that keyword. Anything else gives null.
 */
using UnityEngine;

public class FortuneDescriptionCardTemplateComponent : LabelCardTemplateComponent
{
    protected override IStringLibraryReader GetText(Card a_card)
    {
        FortuneCard fortuneCard = a_card as FortuneCard;
        if (fortuneCard != null)
        {
            IStringLibraryReader result = null;
            if (fortuneCard.SubTitle != null && fortuneCard.SubTitle.HasKey)
            {
                result = fortuneCard.SubTitle;
            }
            else if (fortuneCard.Fortune != null)
            {
                IFortuneTask iFortuneTask = fortuneCard.Fortune.GetIFortuneTask();
                if (iFortuneTask != null)
                {
                    result = iFortuneTask.GetDescription();
                }
                else
                {
                    // Reached only when the fortune has no task. The first Equipment keyword found
                    // sets the text.
                    foreach (Keyword keyword in fortuneCard.Keywords)
                    {
                        if (keyword == Keyword.Equipment)
                        {
                            result = GlobalStrings.Instance.Equipment;
                            break;
                        }
                    }
                }
            }
            return result;
        }
        return null;
    }

    protected override object[] GetParameters(Card a_card)
    {
        FortuneCard fortuneCard = a_card as FortuneCard;
        if (fortuneCard != null)
        {
            // Subtitle text takes no parameters. This mirrors the precedence in GetText, so the
            // text and its parameters always come from the same source.
            if (fortuneCard.SubTitle != null && fortuneCard.SubTitle.HasKey)
            {
                return null;
            }
            if (fortuneCard.Fortune != null)
            {
                IFortuneTask iFortuneTask = fortuneCard.Fortune.GetIFortuneTask();
                if (iFortuneTask != null)
                {
                    // Parameters are resolved against the string library this component selects
                    // for the card.
                    return iFortuneTask.GetDescriptionParams(this.GetStringLibrary(a_card));
                }
            }
        }
        return null;
    }
}
