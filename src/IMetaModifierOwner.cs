using System.Collections.Generic;

/// <summary>
/// A card that carries meta modifiers; they are subscribed and unsubscribed together with it.
/// </summary>
public interface IMetaModifierOwner
{
	List<MetaModifier> MetaModifiers { get; }
}
