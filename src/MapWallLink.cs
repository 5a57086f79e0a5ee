/*
 * Serializable reference to a MapWall asset, resolved through the asset manager's MapWall library.
 * It can also carry an instance id for use as a NodeCanvas agent component.
 */
using UnityEngine;
using System;
using Fentera.Data;

[Serializable]
public class MapWallLink : AssetLink<MapWall>, NodeCanvas.Framework.IAgentComponent
{
    public string m_instanceId = null;

    public MapWallLink() { }

    public MapWallLink( MapWall a_mapWall )
    {
        Set( a_mapWall );
    }

    public override Type Type { get { return typeof( MapWall ); } }

    /// <summary>
    /// Counts as empty only when both the instance id and the base asset link are unset.
    /// </summary>
    public override bool IsNull { get { return string.IsNullOrEmpty( m_instanceId ) && base.IsNull; } }

    public override IAssetQuery<MapWall> AssetLibrary { get { return AssetManager.Instance.MapWalls; } }

    #region IAgentComponent implementation

    public string InstanceId { get { return m_instanceId; } set { m_instanceId = value; } }

    public UnityEngine.Component Component { get { return Resolve(); } }

    #endregion
}
