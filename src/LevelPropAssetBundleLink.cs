/*
 * Links LevelProp to the "levelprops" asset bundle by default, and marks the link as required.
 */
using UnityEngine;

/// <summary>
/// Level prop asset bundle link.
/// </summary>
public class LevelPropAssetBundleLink : AssetBundleLinkDefinition
{
    #region Overrides

    protected override System.Type LinkType { get { return typeof(LevelProp); } }
    protected override string LinkDefaultBundle { get { return "levelprops"; } }
    protected override bool LinkRequired { get { return true; } }

    #endregion

}
