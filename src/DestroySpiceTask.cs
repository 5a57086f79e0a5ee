/*
 * Destroys the spice agent, passing the "spice_destroyed" key, then ends the action immediately
 * without waiting for anything further.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Spice")]
[Name("Destroy Spice")]
public class DestroySpiceTask : BaseSpiceTask
{
    // Overrides ...................................................................................

    protected override string info
    {
        get
        {
            return string.Format("Destroy spice {0}", agentInfo);
        }
    }


    protected override void OnExecute()
    {
        Spice spice = SpiceAgent;
        spice.Destroy( "spice_destroyed" );

        EndAction();
    }
}
