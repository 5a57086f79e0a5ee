using System;

using UnityEngine;

/// <summary>
/// Marks a link field with the type of asset it may name, which can be narrower than the link's
/// own asset type (a CardLink that must name an EncounterCard).
/// </summary>
public class AssetLinkTypeAttribute : PropertyAttribute
{
	public readonly Type type;

	public AssetLinkTypeAttribute( Type type )
	{
		this.type = type;
	}
}
