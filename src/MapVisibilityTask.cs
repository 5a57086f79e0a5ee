/*
 * Sets the map's visibility range from m_range. The action stays running until Map calls EndAction
 * back when it is done.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Map")]
[Name("Update Map Visibility")]
public class MapVisibilityTask : ActionTask
{
    [BlackboardOnly]
    public BBParameter<int> m_range = new BBParameter<int>();

    protected override string info
    {
        get
        {
            return ("Update Map Visibility to " + m_range);
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        Map.Instance.SetVisibility(m_range.value, EndAction);
    }
}
