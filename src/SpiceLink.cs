/*
 * Serializable link to a Spice that points at a live spice instance by its instance id when one
 * exists, and otherwise at the asset handled by the AssetLink base. Set chooses which form to
 * store and Resolve reads them back in the same order. Equality and hashing add the instance id to
 * the base comparison, so links to two instances of one asset differ.
 */
using System;
using UnityEngine;
using NodeCanvas.Framework;

[System.Serializable]

public class SpiceLink : AssetLink<Spice>, IAgentComponent
{
    public SpiceLink() { }

    public SpiceLink(Spice a_spice)
    {
        Set(a_spice);
    }
    public override Type Type { get { return typeof(Spice); } }
    public override IAssetQuery<Spice> AssetLibrary
    {
        get { return AssetManager.Instance.Spices; }
    }

    public string m_instanceId;
    public string InstanceId
    {
        get
        {
            return m_instanceId;
        }
        set
        {
            m_instanceId = value;
        }
    }

    /// <summary>
    /// When a live instance with this instance id is found, the link keeps its instance id and
    /// asset id and clears the asset guid. Otherwise the id is cleared and the base stores the
    /// asset.
    /// </summary>
    public override void Set(Spice a_spice)
    {
        if (a_spice != null)
        {
            Spice existingSpice = Spice.GetSpiceInstanceByInstanceId(a_spice.InstanceId);
            if (existingSpice != null)
            {
                m_instanceId = existingSpice.InstanceId;
                m_id = existingSpice.Id;
                m_assetGuid = null;
                return;
            }
        }

        m_instanceId = null;
        base.Set(a_spice);
    }


    public override Spice Resolve()
    {
        // A null or empty instance id falls through to the base asset lookup.
        if (!string.IsNullOrEmpty(m_instanceId))
        {
            return Spice.GetSpiceInstanceByInstanceId(m_instanceId);
        }
        return base.Resolve();
    }

    public override bool Equals(AssetLink a_other)
    {
        SpiceLink sLink = a_other as SpiceLink;
        return base.Equals(a_other) && m_instanceId == sLink.m_instanceId;
    }

    public override bool Equals(object a_obj)
    {
        if (this == null || a_obj == null)
        {
            return object.Equals(this, a_obj);
        }
        SpiceLink link = a_obj as SpiceLink;
        if (link == null)
        {
            return false;
        }
        return this.Equals(link);
    }

    public override int GetHashCode()
    {
        int hash = base.GetHashCode();
        hash = hash * 31 + (m_instanceId ?? string.Empty).GetHashCode();
        return hash;
    }


    public Component Component
    {
        get
        {
            return Resolve();
        }
    }
}
