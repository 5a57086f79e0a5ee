/*
 * Asset link that resolves RuleChange assets through the asset manager's rule change library.
 */
using System;

[Serializable]
public class ModifierContainerLink : AssetLink<RuleChange>
{
    public override Type Type { get { return typeof(RuleChange); } }
    public override IAssetQuery<RuleChange> AssetLibrary { get { return AssetManager.Instance.RuleChanges; } }
}
