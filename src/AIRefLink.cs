/*
 * Serializable link to an AIRef, resolved through the asset manager's AIRefs library.
 */
using System;

[Serializable]
public class AIRefLink : AssetLink<AIRef>
{
	public override Type Type
	{
		get
		{
			return typeof(AIRef);
		}
	}

	public override IAssetQuery<AIRef> AssetLibrary
	{
		get
		{
			return AssetManager.Instance.AIRefs;
		}
	}
}
