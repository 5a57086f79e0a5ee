using System.Collections.Generic;

public class DeckBuilderNewFilter : DeckBuilderFilter {

	/// <summary>
	/// A filter named by the global New text, as the deck builder modes make it.
	/// </summary>
	public DeckBuilderNewFilter() : base( GlobalStrings.Instance.New, null ) {}
	public DeckBuilderNewFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib ) : base( a_stringLibReader, a_stringLib ) {}
	public DeckBuilderNewFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib, List<DeckBuilderFilter> a_subFilters ) : base( a_stringLibReader, a_stringLib, a_subFilters )  {}

	/// <summary>
	/// Passes only cards the current profile has not seen. Seen cards can still pass through
	/// sub-filters.
	/// </summary>
	protected override bool OnCheck( Card a_card )
	{
		return !Card.IsSeen( a_card, ProfileManager.Instance.Profile );
	}
}
