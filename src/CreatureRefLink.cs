using System;

/// <summary>
/// Link that resolves CreatureRef assets against the CreatureRefs library on
/// AssetManager.Instance.
/// </summary>
[Serializable]
public class CreatureRefLink : AssetLink<CreatureRef>
{
	public override Type Type
	{
		get
		{
			return typeof(CreatureRef);
		}
	}

	public override IAssetQuery<CreatureRef> AssetLibrary
	{
		get
		{
			return AssetManager.Instance.CreatureRefs;
		}
	}
}
