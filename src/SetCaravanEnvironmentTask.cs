/*
 * Switches the caravan environment state behind a fade to darkness. If the requested state already
 * matches the current one, the action ends at once. Otherwise ChangeState applies the max-darkness
 * lighting preset and waits its duration. It then sets the pending state, waits one frame, lifts
 * the darkness and ends.
 */
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Fentera.EnvironmentalStates;
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category( "Caravan" )]
[Name( "Set Caravan Environment" )]
public class SetCaravanEnvironmentTask : ActionTask
{
    public BBParameter<EnvironmentStateCaravanType> m_caravanEnvironment;

    protected override string info
    {
        get
        {
            return base.info + "\nSet Caravan state to " + m_caravanEnvironment;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
    
        // Skipping an unchanged state avoids a needless fade to darkness.
        if( CaravanEnvironmentStateManager.CurrentEnvironmentState != m_caravanEnvironment)
        {
            StartCoroutine( ChangeState() );
        }
        else
        {
            EndAction();
        }
    }

    private IEnumerator ChangeState()
    {
        // Waiting the preset's own duration means the state changes only after the darkness has
        // run its full course.
        float waitTime = LightingManager.Instance.Preset_MaxDarkness.LightSettings.Duration;

        LightingManager.Instance.Add( LightingManager.Instance.Preset_MaxDarkness.LightSettings );

        yield return new WaitForSeconds( waitTime );        
        
        // The new state is only queued as pending here; the manager applies it.
        CaravanEnvironmentStateManager.SetPendingState( m_caravanEnvironment );

        yield return null;
        
        LightingManager.Instance.Remove( LightingManager.Instance.Preset_MaxDarkness.LightSettings ); // this has to happen after the CaravanEnvironmentStateManager has a chance to react

        EndAction();
    }

}
