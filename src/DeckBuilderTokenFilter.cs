using System.Collections.Generic;

public class DeckBuilderTokenFilter : DeckBuilderFilter {

	/// <summary>
	/// A filter named by the global Token text, as the deck builder modes make it.
	/// </summary>
	public DeckBuilderTokenFilter() : base( GlobalStrings.Instance.Token, null ) {}
	public DeckBuilderTokenFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib ) : base( a_stringLibReader, a_stringLib ) {}
	/// <summary>
	/// A null sub-filter list becomes an empty one so that Check can iterate it.
	/// </summary>
	public DeckBuilderTokenFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib, List<DeckBuilderFilter> a_subFilters ) : base( a_stringLibReader, a_stringLib, a_subFilters ?? new List<DeckBuilderFilter>() ) {}

	/// <summary>
	/// Passes only cards that have a token appearance.
	/// </summary>
	protected override bool OnCheck( Card a_card )
	{
		if( a_card.GetTokenAppearance() == null )
        {
            return false;
        }

        return true;
	}
}
