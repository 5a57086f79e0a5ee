/*
 * Condition on a map layout slot that passes when one of the slot's spices has the same Id as the
 * linked spice prefab; the resolved prefab is also exposed as a task holder and as a proxy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Name("Spice")]
[Category("MapLayoutSlot")]
public class ConditionTaskMapLayoutSlotSpice : ConditionTaskMapLayoutSlot, ITaskHolderProxy
{
    [SerializeField, HideInInspector]
    public SpiceLink m_spicePrefab = new SpiceLink();
    
    protected override string info
    {
		get
		{
            Spice spicePrefab = m_spicePrefab.Resolve();
            return string.Format("slot has {0} spice", spicePrefab == null ? "?" : spicePrefab.name);
        }
	}
	
	/// <summary>
	/// Fails when the slot or the resolved prefab is null, or when no spice Id matches.
	/// </summary>
	protected override bool OnCheck()
	{
        if (agentObject != null)
        {
            Spice spicePrefab = m_spicePrefab.Resolve();
            for (int i = 0; i < agentObject.Spices.Count; i++)
            {
                Spice spice = agentObject.Spices[i];
                if (spicePrefab != null && spice.Id == spicePrefab.Id)
                {
                    return true;
                }
            }
        }

		return false;
	}

    /// <summary>
    /// Yields the single resolved prefab, or nothing if the link resolves to null.
    /// </summary>
    public IEnumerable<ITaskHolder> GetTaskHolders()
    {
        Spice spicePrefab = m_spicePrefab.Resolve();
        if (spicePrefab != null)
        {
            yield return spicePrefab;
        }
    }

    public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        Spice spicePrefab = m_spicePrefab.Resolve();
        if (spicePrefab != null)
        {
            yield return spicePrefab;
        }
    }
}
