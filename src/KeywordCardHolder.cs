using System.Collections.Generic;

/// <summary>
/// A card trait that tags the card holding it with the keywords of its trait.
/// </summary>
public class KeywordCardHolder : Card.CardTrait, IKeywordOwner
{
    public IEnumerable<Keyword> Keywords
    {
        get { return Trait.Keywords; }
    }
}
