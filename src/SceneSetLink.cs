using System;

/// <summary>
/// A link to a scene set of the asset manager's scene set library.
/// </summary>
[Serializable]
public class SceneSetLink : AssetLink<SceneSet>
{
	public override Type Type { get { return typeof(SceneSet); } }

	public override IAssetQuery<SceneSet> AssetLibrary { get { return AssetManager.Instance.SceneSets; } }
}
