/*
 * Base node for encounter trees. It allows unlimited connections in and out, may serve as the
 * prime node, and links to other nodes with ETConnection. It seals the framework's execute, reset
 * and pause callbacks and forwards them to the virtual OnEnter, OnExit and OnPause hooks, while
 * Init runs OnInit.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Framework;
using ParadoxNotion.Serialization;

public class ETNode : Node, IStringLibraryOwner
{
    public ETNode()
    {
        
    }

    public override int maxInConnections
    {
        get { return -1; }
    }

    public override int maxOutConnections
    {
        get { return -1; }
    }

    public override bool allowAsPrime
    {
        get { return true; }
    }

    public override bool showCommentsBottom
    {
        get { return true; }
    }    

    public override System.Type outConnectionType
    {
        get { return typeof(ETConnection); }
    }

    /// <summary>
    /// The cast throws if the node belongs to a graph that is not an EncounterTree.
    /// </summary>
    protected EncounterTree EncounterTree
    {
        get { return (EncounterTree)graph; }
    }

    public StringLibrary StringLibrary
    {
        get
        {
            return EncounterTree.StringLibrary;
        }
    }

    protected virtual void OnExit()
    {
    }

    protected virtual void OnPause()
    {
    }

    protected virtual void OnEnter(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
    {
    }

    protected virtual void OnInit()
    {
    }

    public void Init()
    {
        OnInit();
    }

    protected sealed override Status OnExecute(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
    {
        OnEnter(a_agent, a_blackboard, a_nestedBlackboards);
        // OnEnter cannot return a result, so the node's current status is returned after it runs.
        return status;
    }

    protected sealed override void OnReset()
    {
        OnExit();
    }

    public sealed override void OnGraphPaused()
    {
        OnPause();
    }
}
