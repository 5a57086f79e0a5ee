/*
 * Action that instantiates the agent Spice prefab into the slot given by m_slot and turns it to
 * the chosen direction. A link to the new spice, or a null link, is stored in m_target.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Creates and places the owner Spice at the specified MapLayoutSlot in the correct rotation. 
/// </summary>
[Category("Spice")]
[Name("Create Spice")]
public class CreateSpiceTask : BaseSpiceTask
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<MapLayoutSlot> m_slot = new BBParameter<MapLayoutSlot>();

    /// <summary>
    /// Defaults to Up when the node is not configured otherwise.
    /// </summary>
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<Spice.Direction> m_rotation = Spice.Direction.Up;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<SpiceLink> m_target = new BBParameter<SpiceLink>();

    #region ActionTask implementation	
    protected override string info
    {
        get { return string.Format("Create {0} on {1}", agentInfo, m_slot); }
    }

    public override IEnumerable<string> IconNames
    {
        get
        {
            yield return "meeple";
        }
    }

    protected override void OnExecute()
    {
        // m_target is written on every run. It holds a link to null when the prefab or the slot is
        // missing.
        m_target.value = new SpiceLink(CreateSpice());
        EndAction();
    }
    #endregion

    private Spice CreateSpice()
    {
        Spice newSpice = null;
        Spice prefab = SpiceAgent;

        if (prefab != null)
        {
            MapLayoutSlot slot = m_slot.value;
            if (slot != null)
            {
                newSpice = Spice.Create(prefab, slot);
                // The rotation is applied after creation in local space, so it is relative to
                // whatever parent Spice.Create assigns.
                newSpice.transform.localRotation = Spice.GetRotation(m_rotation.value);
            }
        }

        return newSpice;
    }
}
