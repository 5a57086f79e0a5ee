/*
 * Switches the current encounter's shop to the configured state and ends at once; the node label
 * shows the state name in upper case.
 */
using System;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Shop")]
[Name("Set State")]
public class ShopSetStateTask : ActionTask
{
    [SerializeField][HideInInspector]
    public ShopState.StateType m_stateType;

    protected override string info
    {
        get
        {
            return "Set Shop to " + m_stateType.ToString().ToUpper();
        }
    }

    protected override void OnExecute()
    {
		Encounter.Instance.Shop.SetActivateState(m_stateType);
        EndAction();
    }
}
