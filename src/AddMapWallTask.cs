/*
 * Action that adds a wall at a map layout location taken from the blackboard, using the chosen
 * wall type's Id, or null when no type is bound, then ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Walls")]
[Name("Add Map Wall")]
public class AddMapWallTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<MapWallLink> m_mapWallType = new BBParameter<MapWallLink>();

    [SerializeField, HideInInspector]
    public BBParameter<MapLayoutMapWall> m_mapWallLocation = new BBParameter<MapLayoutMapWall>();

    // Task overrides

    protected override string info
    {
        get
        {
            string text = base.info;
            // The summary shows "Default Wall" when no type is bound, which matches the null Id
            // passed to AddWall below.
            text += "\n" + (!m_mapWallType.isNull ? m_mapWallType.value.Id : "Default Wall");

            return text;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        // Without a location nothing is added, but the action still ends.
        if (!m_mapWallLocation.isNull)
            m_mapWallLocation.value.AddWall(!m_mapWallType.isNull ? m_mapWallType.value.Id : null, true);

        EndAction();
    }
}
