using System;
using UnityEngine;

/// <summary>
/// A reference to a TraitCategory.
/// </summary>
[Serializable]
public class TraitCategoryLink : AssetLink<TraitCategory>
{
    /// <summary>
    /// Get the type which this asset link links. 
    /// Always returns TraitCategory.
    /// </summary>
    public override System.Type Type
    {
        get
        {
            return typeof(TraitCategory);
        }
    }

    /// <summary>
    /// Get an asset library which contains/may contain assets of this type.
    /// Asset libraries may be used to find assets
    /// by asset name or ID, get all assets, get assets of a sub-type, etc.
    /// </summary>
    public override IAssetQuery<TraitCategory> AssetLibrary
    {
        get
        {
            // Lookups go through the AssetManager singleton's category library, so it must be set
            // up before any link is resolved.
            return AssetManager.Instance.TraitCategories;
        }
    }
}
