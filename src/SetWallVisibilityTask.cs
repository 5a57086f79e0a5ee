/*
 * Sets the visibility of a wall taken from the blackboard, then finishes in the same frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Walls")]
[Name("Set Wall Visibility")]
public class SetWallVisibilityTask : ActionTask
{
    [SerializeField][HideInInspector]
    public BBParameter<MapLayoutMapWall>    m_mapWallLocation = new BBParameter<MapLayoutMapWall>();

    [SerializeField][HideInInspector]
    public BBParameter<bool>                m_visible = new BBParameter<bool>();

    protected override void OnExecute()
    {
        base.OnExecute();
        // With no wall bound, nothing changes but the action still ends.
        if (!m_mapWallLocation.isNull)
        {
            m_mapWallLocation.value.SetVisibility(m_visible.value, false);
        }
        EndAction();
    }
}
