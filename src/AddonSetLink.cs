using System;

/// <summary>
/// A link whose target is resolved from the asset manager's AddonSets library.
/// </summary>
[Serializable]
public class AddonSetLink : AssetLink<AddonSet>
{
    public override Type Type { get { return typeof(AddonSet); } }

    public override IAssetQuery<AddonSet> AssetLibrary { get { return AssetManager.Instance.AddonSets; } }
}
