/*
 * Sets the environment state type of the current challenge, if one exists, and ends at once.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Fentera.EnvironmentalStates;

[Category("Challenge")]
[Name("Set Challenge Environment State Type")]
public class SetChallengeEnvironmentStateTypeTask : ActionTask
{
    [SerializeField, HideInInspector] public BBParameter<EnvironmentStateType> m_environmentStateType = new BBParameter<EnvironmentStateType>();

    protected override string info
    {
        get
        {
            return string.Format( "Set Challenge Environment State to {0}", m_environmentStateType );
        }
    }

    protected override void OnExecute()
    {
        var challenge = Challenge.Instance;
        // With no challenge instance the value is discarded and the action still ends normally.
        if( challenge != null )
        {
            challenge.EnvironmentStateType = m_environmentStateType.value;
        }
        EndAction();
    }
}
