/*
 * Sets the agent's float to one minus the player's current health and ends at once; for example,
 * health 7 gives -6.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Bespoke")]
[Name("Indomitable Will")]
public class IndomitableWillTask : ActionTask
{
    protected override void OnExecute()
    {
        var floatAgent = agent.Component as FloatAgent;
        floatAgent.Set(-Player.Instance.Health.Get() + 1f);
        EndAction();
    }
}
