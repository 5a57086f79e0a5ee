using System;
using UnityEngine;

/// <summary>
/// A reference to a trait.
/// </summary>
[Serializable]
public class TraitLink : AssetLink<Trait>
{
    /// <summary>
    /// Get the type this link references.
    /// Always returns Trait.
    /// </summary>
    public override System.Type Type
    {
        get
        {
            return typeof(Trait);
        }
    }

    /// <summary>
    /// Get an asset library which contains/may contain assets of this type.
    /// Asset libraries may be used to find assets
    /// by asset name or ID, get all assets, get assets of a sub-type, etc.
    /// </summary>
    public override IAssetQuery<Trait> AssetLibrary
    {
        get
        {
            // Only traits reachable through the AssetManager singleton's trait library can be
            // found by this link.
            return AssetManager.Instance.Traits;
        }
    }
}
