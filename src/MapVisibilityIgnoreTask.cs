/*
 * Edits the current map layout's VisibilityIgnoreSlots using one slot plus a list of slots. In
 * Replace mode the collection is cleared first, in Add mode the slots are added, and in Remove
 * mode they are taken out. Afterwards the task either asks the map to refresh visibility and ends
 * when the refresh calls back, or ends immediately. With no Map instance it ends without changing
 * anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Map")]
[Name("Set Map Visibility Ignore Slots")]
public class MapVisibilityIgnoreTask : ActionTask
{
    /// <summary>
    /// Chooses how SlotsToIgnore is applied; see OnExecute.
    /// </summary>
    public MapVisibilityIgnoreTask.ModeType m_modeType;
    [BlackboardOnly]
    public BBParameter<MapLayoutSlot> m_slotToIgnore = new BBParameter<MapLayoutSlot>();

    [BlackboardOnly]
    public BBParameter<List<MapLayoutSlot>> m_slotsToIgnore = new BBParameter<List<MapLayoutSlot>>();
    [BlackboardOnly]
    public BBParameter<bool> m_refreshVisibility = new BBParameter<bool>();
    
    public enum ModeType
    {
        Replace,
        Add,
        Remove
    }
    
    protected override string info
    {
        get
        {
            return string.Format("{0} Map Visibility Ignore Slots {1}, {2}", this.m_modeType, this.m_slotToIgnore, this.m_slotsToIgnore);
        }
    }

    /// <summary>
    /// The single slot comes first, then the list entries in order, with nulls skipped. For
    /// example, single A with list [B, null, C] yields A, B, C. If nothing is set, it yields
    /// nothing.
    /// </summary>
    private IEnumerable<MapLayoutSlot> SlotsToIgnore
    {
        get
        {
            MapLayoutSlot single = this.m_slotToIgnore.value;

            if (single != null)
            {
                yield return single;
            }

            List<MapLayoutSlot> many = this.m_slotsToIgnore.value;

            if (many != null)
            {
                for (int i = 0; i < many.Count; i++)
                {
                    MapLayoutSlot slot = many[i];

                    if (slot != null)
                    {
                        yield return slot;
                    }
                }
            }

            yield break;
        }
    }
    
    protected override void OnExecute()
    {       
        Map map = Map.Instance;

        if (map != null)
        {
            MapLayout layout = map.MapLayout;

            if (layout != null)
            {
                if (this.m_modeType == ModeType.Replace)
                {
                    // Cleared before adding, so Replace with no slots set leaves the collection
                    // empty.
                    layout.VisibilityIgnoreSlots.Clear();

                    foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                    {
                        layout.VisibilityIgnoreSlots.Add(slot);
                    }
                }
                else if (this.m_modeType == ModeType.Add)
                {
                    foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                    {
                        layout.VisibilityIgnoreSlots.Add(slot);
                    }
                }
                else if (this.m_modeType == ModeType.Remove)
                {
                    foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                    {
                        // Removing a slot that is not present is left to the collection's own
                        // Remove behaviour.
                        layout.VisibilityIgnoreSlots.Remove(slot);
                    }
                }
            }

            // Checked even when the layout was null, so a refresh can still run with no edits
            // made.
            if (this.m_refreshVisibility.value == true)
            {
                // OnComplete is handed over as the callback, so the action stays running until the
                // map reports the refresh done.
                map.RefreshVisibility(this.OnComplete);
            }
            else
            {
                this.OnComplete();
            }
        }
        else
        {
            // No map: finish at once with nothing changed.
            this.OnComplete();
        }
    }

    private void ApplySlots()
    {
        Map map = Map.Instance;

        if (map != null)
        {
            MapLayout layout = map.MapLayout;

            if (layout != null)
            {
                List<MapLayoutSlot> localSlots = m_slotsToIgnore.value;
                
                if (localSlots != null)
                {
                    if (this.m_modeType == ModeType.Replace)
                    {
                        layout.VisibilityIgnoreSlots.Clear();
                        
                        foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                        {
                            layout.VisibilityIgnoreSlots.Add(slot);
                        }
                    }
                    else if (this.m_modeType == ModeType.Add)
                    {
                        
                        foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                        {
                            layout.VisibilityIgnoreSlots.Add(slot);
                        }
                    }
                    else if (this.m_modeType == ModeType.Remove)
                    {
                        foreach (MapLayoutSlot slot in this.SlotsToIgnore)
                        {
                            layout.VisibilityIgnoreSlots.Remove(slot);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Single end point for both the immediate path and the refresh callback.
    /// </summary>
    private void OnComplete()
    {
        EndAction();
    }
}
