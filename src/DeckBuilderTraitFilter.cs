using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// Passes cards that have a trait under this filter's category tree, unless that category hides the
/// trait's type.
/// </summary>
public class DeckBuilderTraitFilter : DeckBuilderFilter
{
	private TraitCategory m_traitCategory;

	public DeckBuilderTraitFilter( TraitCategory a_traitCategory ) : base( a_traitCategory.Name, a_traitCategory.StringLibrary )
	{
		m_traitCategory = a_traitCategory;
	}

	public DeckBuilderTraitFilter( TraitCategory a_traitCategory, List<DeckBuilderFilter> a_subFilters ) : base( a_traitCategory.Name, a_traitCategory.StringLibrary, a_subFilters )
	{
		m_traitCategory = a_traitCategory;
	}

	protected override bool OnCheck( Card a_card )
	{
		// Give other category filtering the opportunity to not allow this card to be shown by the trait category first.
		if( !base.OnCheck( a_card ) )
		{
			return false;
		}

		// Check each trait category on each trait on the card.
		// If any of the categories match the category we're looking for then we're okay to show this card.
		if( Card.IsSeen(a_card, ProfileManager.Instance.Profile ) || m_traitCategory.FilterUnseen )
		{
			foreach( Card.CardTrait trait in a_card.CardTraits )
			{
				Trait traitDef = trait.Trait;

				if( CheckCategory( traitDef, traitDef.Categories ) )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The first trait in card order with a matching category decides the order. int.MaxValue means
	/// no trait matched.
	/// </summary>
	public override int GetOrder( Card a_card )
	{
		foreach( Card.CardTrait trait in a_card.CardTraits )
			{
				Trait traitDef = trait.Trait;
				int order = GetCategoryOrder( traitDef, traitDef.Categories );
				if( order != int.MaxValue ) { return order; }
			}
            return int.MaxValue;
	}

	private bool CheckCategory( Trait a_trait, TraitCategory[] a_categories )
	{
		Trait.Type traitType = a_trait.TraitType;

		// Check any trait categories on this trait that match our trait category we're checking.
		foreach( TraitCategory traitCategory in a_categories )
		{
			// Check any matching categories for this trait to see if we want to hide the trait from our filter.
			if( TraitCategory.IncludesCategory( m_traitCategory, traitCategory ) )
			{
				// This stays true unless the trait's type is in this category's HideTraitTypes.
				// True means the trait is shown.
				bool hideTrait = true;
				List<Trait.Type> hideTraitTypes = traitCategory.HideTraitTypes;
				for( int i = 0, len = hideTraitTypes.Count; i < len; i++ )
				{
					if( traitType == hideTraitTypes[i] )
					{
						hideTrait = false;
						break;
					}
				}

				// Category matches and we want to show the trait - we can show the trait.
				if( hideTrait )
				{
					return true;
				}
			}

			// If the trait didn't match this category then we need to check against the sub categories.
			if( CheckCategory( a_trait, traitCategory.SubCategories ) )
			{
				return true;
			}
		}

		return false;
	}

	private int GetCategoryOrder( Trait a_trait, TraitCategory[] a_categories )
	{
		Trait.Type traitType = a_trait.TraitType;
		for( int i = 0; i < a_categories.Length; i++ )
		{
			TraitCategory traitCategory = a_categories[i];

			bool dontHide = true;
			List<Trait.Type> hideTraitTypes = traitCategory.HideTraitTypes;
			for( int j = 0, len = hideTraitTypes.Count; j < len; j++ )
			{
				if( traitType == hideTraitTypes[j] )
				{
					dontHide = false;
					break;
				}
			}

			// depth changes only through the ref call. When the type is hidden it stays 0, and
			// sub-category orders come back unshifted.
			int depth = 0;
			if( dontHide )
			{
				int order = TraitCategory.GetCategoryOrder( m_traitCategory, traitCategory, ref depth );
				if( order != int.MaxValue ) { return order; }

			}

			int subOrder = GetCategoryOrder( a_trait, traitCategory.SubCategories );
			// The sub-order is offset by this level's depth. For example, depth 2 and subOrder 3
			// give 5.
			if( subOrder != int.MaxValue ) { return depth + subOrder; }
		}
		return int.MaxValue;
	}
} // class
