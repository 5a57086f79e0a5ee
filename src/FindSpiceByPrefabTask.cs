/*
 * Finds the spices on the agent slot whose Id matches a prefab's Id. GetSpices collects every
 * match in order. Then the list output receives all of them and the single target receives the
 * first, and the action ends synchronously.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Name("Find Spice By Prefab (Slot)")]
[Category("Spice")]
public class FindSpiceByPrefabTask : ActionTask<MapLayoutSlot>
{
    [SerializeField, HideInInspector] public BBParameter<SpiceLink> m_target = new BBParameter<SpiceLink>();
    [SerializeField, HideInInspector] public BBParameter<List<SpiceLink>> m_targetList = new BBParameter<List<SpiceLink>>();
    [SerializeField, HideInInspector] public BBParameter<SpiceLink> m_spicePrefab = new BBParameter<SpiceLink>();

    protected override string info
    {
        get { return string.Format("Find {0} spice by prefab on {1}", m_spicePrefab, agentInfo); }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        // With a null slot, nothing is written.
        MapLayoutSlot slot = agentObject;

        if (slot != null)
        {
            List<Spice> foundSpices = GetSpices(slot);
            if (foundSpices.Count > 0)
            {
                if (!m_targetList.isNone && !m_targetList.isNull)
                {
                    for (int i = 0; i < foundSpices.Count; i++)
                    {
                        m_targetList.value.Add(new SpiceLink(foundSpices[i]));
                    }
                }

                if(m_target != null)
                {
                    // This takes the first match in slot order, unlike the map-wide task, which
                    // keeps the last.
                    m_target.value = new SpiceLink(foundSpices[0]);
                }
            }
        }

        EndAction();
    }

    private List<Spice> GetSpices(MapLayoutSlot a_slot)
    {
        List<Spice> spices = new List<Spice>();

        Spice prefab = null;
        // An unbound or null prefab leaves prefab null, so an empty list is returned and no output
        // is written.
        if (!m_spicePrefab.isNone && !m_spicePrefab.isNull)
        {
            prefab = m_spicePrefab.value.Resolve();
        }

        if (prefab != null)
        {
            for (int i = 0; i < a_slot.Spices.Count; ++i)
            {
                Spice spice = a_slot.Spices[i];
                if (spice.Id == prefab.Id)
                {
                    spices.Add(spice);
                }
            }
        }

        // Always returns a list, possibly empty.
        return spices;
    }
}
