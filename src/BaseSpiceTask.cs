/*
 * Abstract base for tasks whose agent is a SpiceLink. It resolves the link to a Spice and, through
 * ITaskHolderProxy, yields that Spice as both task holder and proxy, or nothing when the link is
 * missing or unresolved.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;


public abstract class BaseSpiceTask : ActionTask<SpiceLink>, ITaskHolderProxy
{
    // ITaskHolderProxy

    public IEnumerable<ITaskHolder> GetTaskHolders()
    {
        Spice spice = SpiceAgent;
        if (spice != null)
            yield return spice;
    }

    public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        Spice spice = SpiceAgent;
        if (spice != null)
            yield return spice;
    }

    // Properties

    protected Spice SpiceAgent
    {
        get
        {
            if (agentObject != null)
            {
                Spice spice = agentObject.Resolve();
                if (spice != null)
                    return spice;
            }

            return null;
        }
    }
}
