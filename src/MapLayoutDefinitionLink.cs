using System;

/// <summary>
/// Serializable reference that resolves a MapLayoutDefinition through the asset manager's map
/// layout definition library.
/// </summary>
[Serializable]
public class MapLayoutDefinitionLink : AssetLink<MapLayoutDefinition>
{
	public MapLayoutDefinitionLink()
	{
	}

	public MapLayoutDefinitionLink(MapLayoutDefinition a_definition)
	{
		Set(a_definition);
	}

	public override Type Type
	{
		get { return typeof(MapLayoutDefinition); }
	}

	public override IAssetQuery<MapLayoutDefinition> AssetLibrary
	{
		get { return AssetManager.Instance.MapLayoutDefinitions; }
	}
}
