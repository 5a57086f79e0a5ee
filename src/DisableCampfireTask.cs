/*
 * Moves the challenge's campfire-disable counter when the action runs: Apply increments it and
 * Revert decrements it, and any other mode throws NotSupportedException.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Disable Campfire")]
public class DisableCampfireTask : ActionTask
{
    public enum Mode
    {
        Apply,
        Revert
    }
    
    [SerializeField, HideInInspector]
    public Mode m_mode;

    protected override string info
    {
        get
        {
            var info = base.info + "\nMode: " + m_mode;
            return info;
        }
    }

    protected override void OnExecute()
    {
        switch (m_mode)
        {
            case Mode.Apply:
                // It is a counter rather than a flag, so each Apply needs a matching Revert to
                // restore the previous value.
                Challenge.Instance.DisableCampfire++;
                break;
            case Mode.Revert:
                Challenge.Instance.DisableCampfire--;
                break;
            default:
                throw new NotSupportedException();
        }

        EndAction();
    }
}
