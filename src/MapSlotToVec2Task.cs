using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Gets the grid position of the MapLayoutSlot. The value {-1, -1} is returned if the MapLayoutSlot is none.
/// </summary>
[Category("✫ Blackboard")]
[Name("MapLayoutSlot to Vector2")]
public class MapSlotToVec2Task : ActionTask
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<MapLayoutSlot> m_from = new BBParameter<MapLayoutSlot>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<Vector2> m_to = new BBParameter<Vector2>();

    #region ActionTask implementation
    protected override void OnExecute()
    {
        // A null slot writes the {-1, -1} sentinel instead of reading GridPosition, so graphs can
        // test for "no slot" without a null check.
        if (m_from.isNull)
        {
            m_to.value = new Vector2(-1f, -1f);
        }
        else
        {
            m_to.value = m_from.value.GridPosition;
        }

        EndAction();
    }
    #endregion
}
