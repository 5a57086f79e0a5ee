/*
 * Node action that counts, across every map layout slot, the spices whose Id equals the Id of the
 * linked spice prefab, and writes the total to a blackboard integer. When m_position is set, the X
 * and Y flags narrow the count to one column, one row, or one cell. If both flags are off, or no
 * position is set, every slot counts. The Validate override rejects a missing prefab or a prefab
 * that carries EffectController components. The task-holder members expose that prefab to whatever
 * walks the graph for nested holders.
 */
using System.Collections.Generic;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Count the spice of a type in all columns or rows, or a specific column or row
/// </summary>
[Name("Count Spice")]
[Category("Map")]
public class CountSpiceTask : ActionTask, ITaskHolderProxy
{
    #region Serialized
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<int> m_amount = null;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector] // can be empty - counts all spices if empty
    public BBParameter<UnityEngine.Vector2> m_position = null;

    /// <summary>
    /// When on, only slots in the column m_position.x are counted. With m_checkPositionY also on,
    /// this narrows the count to the single cell m_position.
    /// </summary>
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public bool m_checkPositionX = new bool();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public bool m_checkPositionY = new bool();

    /// <summary>
    /// The prefab is only an identity to match against. Placed spices are compared with it by Id,
    /// not by reference.
    /// </summary>
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public SpiceLink m_spicePrefab = new SpiceLink();
    #endregion

    protected override string info
    {
        get
        {
            Spice spicePrefab = m_spicePrefab.Resolve();
            string info = "Count all " + (spicePrefab == null ? "*SELECT SPICE*" : spicePrefab.ToString());

            // The label follows the same precedence as the filter: both flags name a cell, then X
            // alone names a column, then Y alone names a row. A literal position shows only the
            // coordinate in use, while a bound one shows the variable name with .X or .Y.
            if (m_checkPositionX && m_checkPositionY)
            {
                info += "\n<b>in position </b>" + (m_position.isNone ?
                                                   "<b>*SELECT VECTOR2*</b>" :
                												   m_position.ToString());
            }
            else if (m_checkPositionX)
            {
                info += "\n<b>in column </b>";
                if (m_position.isNone)
                {
                    info += "<b>*SELECT VECTOR2*</b>";
                }
                else
                {
                    info += m_position.useBlackboard ? m_position.ToString() + "<b>.X</b>" :
                                                       "<b>" + m_position.value.x + "</b>";
                }
            }
            else if (m_checkPositionY)
            {
                info += "\n<b>in row </b>";
                if (m_position.isNone)
                {
                    info += "<b>*SELECT VECTOR2*</b>";
                }
                else
                {
                    info += m_position.useBlackboard ? m_position.ToString() + "<b>.Y</b>" :
                                                       "<b>" + m_position.value.y + "</b>";
                }
            }

            // The last line names the blackboard variable that receives the count, or prompts for
            // one.
            info += "\n" + (m_amount.isNone ? "*SELECT BB INTEGER*" : m_amount.ToString());
            return info;
        }
    }

    protected override void OnExecute()
    {
        int amount = 0;
        Map map = Map.Instance;
        List<MapLayoutSlot> slots = map.MapLayout.Slots;
        Spice spicePrefab = m_spicePrefab.Resolve();

        for (int slotIndex = 0; slotIndex < slots.Count; ++slotIndex)
        {
            MapLayoutSlot slot = slots[slotIndex];
            // A slot is skipped when a checked axis does not match. For example, with position (2,
            // 5) and only X checked, a slot in column 3 is skipped and one in column 2 is kept,
            // whatever its row. With no position set, no slot is skipped.
            if (!m_position.isNone && ((m_checkPositionX && !slot.InColumn(m_position.value.x)) || (m_checkPositionY && !slot.InRow(m_position.value.y))))
            {
                continue; // this slot is not in the column or row
            }

            for (int spiceIndex = 0; spiceIndex < slot.Spices.Count; ++spiceIndex)
            {
                Spice spice = slot.Spices[spiceIndex];
                // Each spice in a slot that shares the prefab's Id adds one, so two matching
                // spices in one slot count as 2.
                if (spice.Id == spicePrefab.Id)
                {
                    ++amount;
                }
            }
        }

        // The count is stored only when the parameter object exists. The action succeeds either
        // way, even when the count is 0.
        if (m_amount != null)
        {
            m_amount.value = amount;
        }

        EndAction(true);
    }

    /// <summary>
    /// Either custom error replaces the base validation message. The base result is returned only
    /// when the prefab resolves and has no effect controllers.
    /// </summary>
    public override string Validate()
    {
        string errorString = base.Validate();
        Spice spice = m_spicePrefab.Resolve();
        if (spice != null)
        {
            // The true argument makes the search include inactive children, so a disabled
            // controller also fails validation.
            EffectController[] effectControllers = spice.GetComponentsInChildren<EffectController>(true);
            if (effectControllers.Length > 0)
            {
                return "Node " + node.ID + ": '" + name + "' -> CountSpiceTask's spice prefab (" + spice + ") contains EffectControllers! Replace SFX with AmbientController and remove ParticleEffectController.'";
            }
        }
        else
        {
            return "Node " + node.ID + ": '" + name + "' -> CountSpiceTask's spice prefab is null!";
        }
        return errorString;
    }

    #region ITaskHolderProxy implementation
    /// <summary>
    /// Yields the resolved prefab as the only holder, or nothing when the link is empty.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ITaskHolder> GetTaskHolders()
    {
        Spice spice = m_spicePrefab.Resolve();
        if (spice != null)
        {
            yield return spice;
        }
    }

    /// <summary>
    /// Mirrors GetTaskHolders, returning the same prefab as a proxy so that traversal can recurse
    /// into it.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        Spice spice = m_spicePrefab.Resolve();
        if (spice != null)
        {
            yield return spice;
        }
    }
    #endregion
}
