/*
 * Sets how long the owning encounter tree waits before showing the next page's options. It always
 * ends the action at once, so the task never blocks the graph.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Encounter")]
[Name("Set Page Options Delay")]
public class DelayPageOptionsTask : ActionTask
{
    // Parameters ..................................................................................

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_delay = new BBParameter<float>(0.5f);


    // Overrides ...................................................................................

    protected override string info
    {
        get
        {
            return string.Format("Delay Page Options by {0}", m_delay);
        }
    }

    protected override void OnExecute()
    {
        EncounterTree encounterTree = ownerSystem as EncounterTree;
        // When the owner is not an EncounterTree, no delay is set, but the action still ends.
        if( encounterTree != null )
        {
            encounterTree.SetNextPageDelay(m_delay.value);
        }
        
        EndAction();
    }
}
