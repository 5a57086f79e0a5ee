/*
 * Action that looks up the map layout slot at the grid position in m_from through the Map
 * singleton and stores it in m_to. It is the reverse of MapSlotToVec2Task, which reads a slot's
 * GridPosition.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Gets the MapLayoutSlot of the grid position.
/// </summary>
[Category("✫ Blackboard")]
[Name("Vector2 to MapLayoutSlot")]
public class Vec2ToMapSlotTask : ActionTask
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<Vector2> m_from = new BBParameter<Vector2>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<MapLayoutSlot> m_to = new BBParameter<MapLayoutSlot>();

    #region ActionTask implementation
    protected override void OnExecute()
    {
        // m_to takes whatever GetSlot returns and is overwritten on every run. The lookup uses the
        // position as given, with no rounding here.
        m_to.value = Map.Instance.MapLayout.GetSlot(m_from.value);
        EndAction();
    }
    #endregion
}
