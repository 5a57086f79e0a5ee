/*
 * Decides whether a card passes a tree of filters: a card passes when this node's own test accepts
 * it or when any sub-filter's Check does, so the whole tree acts as an OR over its nodes. The own
 * test is the FilterFunc delegate when one is set, otherwise the virtual OnCheck, which accepts
 * every card in the base class. Each node also carries a name reader and a string library for
 * callers to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckBuilderFilter : IStringLibraryOwner
{
	private IStringLibraryReader m_name;
	private StringLibrary m_stringLibrary;
	private List<DeckBuilderFilter> m_subFilters = new List<DeckBuilderFilter>();
	private System.Func<Card, bool> m_filterFunc;

	/// <summary>
	/// A filter with no name or sub-filters yet, for an object initializer to fill.
	/// </summary>
	public DeckBuilderFilter()
	{
	}

	public DeckBuilderFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib )
	{
		Init( a_stringLibReader, a_stringLib, new List<DeckBuilderFilter>() );
	}

	public DeckBuilderFilter( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib, List<DeckBuilderFilter> a_subFilters )
	{
		Init( a_stringLibReader, a_stringLib, a_subFilters );
	}

	public IStringLibraryReader Name
	{
		get
		{
			return m_name;
		}
		set
		{
			m_name = value;
		}
	}

	/// <summary>
	/// Set-only. When set, it is this filter's own check in place of OnCheck.
	/// </summary>
	public System.Func<Card, bool> FilterFunc
	{
		set
		{
			m_filterFunc = value;
		}
	}

	public List<DeckBuilderFilter> SubFilters
	{
		get
		{
			return m_subFilters;
		}
	}

	private void Init( IStringLibraryReader a_stringLibReader, StringLibrary a_stringLib, List<DeckBuilderFilter> a_subFilters )
	{
		m_name = a_stringLibReader;
		m_stringLibrary = a_stringLib;
		// The list is stored by reference, not copied, so later changes the caller makes to it
		// show up in SubFilters and in Check.
		m_subFilters = a_subFilters;
	}

	protected virtual bool OnCheck( Card a_card )
	{
		return true;
	}

	public virtual int GetOrder( Card a_card )
	{
		return 0;
	}

	public bool Check( Card a_card )
	{
		// Because the base OnCheck returns true, a plain node with no FilterFunc accepts every
		// card and never consults its sub-filters.
		if( m_filterFunc != null ? m_filterFunc( a_card ) : OnCheck( a_card ) )
		{
			return true;
		}

		// Sub-filters are tried in list order and the first match ends the search; with an empty
		// list the result is false.
		for( int i = 0, len = m_subFilters.Count; i < len; i++ )
		{
			if( m_subFilters[i].Check( a_card ) )
			{
				return true;
			}
		}

		return false;
	
	}

	public StringLibrary StringLibrary
	{
		get
		{
			return m_stringLibrary;
		}
	}
} // class
