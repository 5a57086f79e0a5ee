/*
 * Removes the map wall held in the blackboard parameter when one is set, then ends immediately
 * either way.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Walls")]
[Name("Remove Map Wall")]
public class RemoveMapWallTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<MapLayoutMapWall> m_mapWallLocation = new BBParameter<MapLayoutMapWall>();

    protected override void OnExecute()
    {
        base.OnExecute();
        if (!m_mapWallLocation.isNull)
        {
            m_mapWallLocation.value.RemoveWall();
        }

        EndAction();
    }
}
