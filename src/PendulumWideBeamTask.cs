/*
 * A NodeCanvas action that moves the shared static Pendulum.WiderBeam counter by one, up for Add
 * and down for Remove, then ends at once.
 */
using System;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

[Name("Wide Beam")]
[Category("Pendulum")]
public class PendulumWideBeamTask : ActionTask
{
    #region Exposed Fields

    [SerializeField, HideInInspector] public Mode m_mode;

    #endregion Exposed Fields

    #region Unity methods

    #endregion Unity methods

    #region NodeCanvas task methods

    protected override void OnExecute()
    {
        switch ( m_mode )
        {
            case Mode.Add: Pendulum.WiderBeam++; break;
            case Mode.Remove: Pendulum.WiderBeam--; break;
            // A Mode value outside the two members, such as a cast integer, throws here before
            // EndAction, so the task never finishes.
            default: throw new NotSupportedException();
        }

        // Finish task.
        EndAction();
    }

    #endregion NodeCanvas task methods

    #region Public methods

    #endregion Public methods

    #region Private methods

    #endregion Private methods

    #region Private classes/structures

    public enum Mode
    {
        Add,
        Remove
    }

    #endregion Private classes/structures
}
