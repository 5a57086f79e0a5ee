/*
 * Scans every spice on every map slot for ones whose Id matches the resolved prefab's Id. Each
 * match is added to an optional list and written to an optional single target. Without a map or
 * layout nothing is written, and the action always ends synchronously.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Name("Find Spice By Prefab (Map)")]
[Category("Spice")]
public class FindSpiceByPrefabOnMapTask : ActionTask
{
    [SerializeField, HideInInspector] public BBParameter<SpiceLink> m_target = new BBParameter<SpiceLink>();
    [SerializeField, HideInInspector] public BBParameter<List<SpiceLink>> m_targetList = new BBParameter<List<SpiceLink>>();
    [SerializeField, HideInInspector] public BBParameter<SpiceLink> m_spicePrefab = new BBParameter<SpiceLink>();

    protected override string info
    {
        get { return string.Format("Find {0} spice by prefab on Map", m_spicePrefab); }
    }

    protected override void OnExecute()
    {
        Map map = Map.Instance;

        if (map != null && map.MapLayout != null)
        {
            // Resolved once before the loops. Matching uses Id rather than reference, so placed
            // instances match their prefab.
            Spice searchForSpice = m_spicePrefab.value.Resolve();

            for (int slotIndex = 0; slotIndex < map.MapLayout.Slots.Count; slotIndex++)
            {
                MapLayoutSlot currentSlot = map.MapLayout.Slots[slotIndex];
                for (int i = 0; i < currentSlot.Spices.Count; i++)
                {
                    Spice currentSpice = currentSlot.Spices[i];

                    if (currentSpice.Id == searchForSpice.Id)
                    {
                        // The isNone and isNull checks let either output be left unbound.
                        if (!m_targetList.isNone && !m_targetList.isNull)
                        {
                            m_targetList.value.Add(new SpiceLink(currentSpice));
                        }

                        if (!m_target.isNone && !m_target.isNull)
                        {
                            // Overwritten on each match, so the target ends as the last one in
                            // slot and spice order. Example: with matches in slots 2 and 5, slot
                            // 5's spice wins.
                            m_target.value = new SpiceLink(currentSpice);
                        }
                    }
                }
            }
        }

        EndAction();
    }
}
