using System;

/// <summary>
/// A link to a scene of the asset manager's scene library.
/// </summary>
[Serializable]
public class SceneLink : AssetLink<Scene>
{
	public override Type Type { get { return typeof(Scene); } }

	public override IAssetQuery<Scene> AssetLibrary { get { return AssetManager.Instance.Scenes; } }
}
