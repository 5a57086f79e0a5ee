using System.Collections.Generic;

/// <summary>
/// Something tagged with keywords (a card, a trait, an encounter task).
/// </summary>
public interface IKeywordOwner
{
    IEnumerable<Keyword> Keywords { get; }
}
