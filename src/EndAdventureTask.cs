/*
 * Ends the adventure recorded in the player's trials data and finishes the action only once the
 * adventure's end callback fires.
 */
using System.Collections.Generic;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

/// <summary>
/// Ends the currently active adventure
/// </summary>
[Category("Adventure")]
[Name("End Adventure")]
public class EndAdventureTask : ActionTask
{
    #region Ancestor

    public override IEnumerable<string> IconNames
    {
        get
        {
            yield return "task_adventure";
        }
    }

    protected override void OnExecute()
    {
        AdventureCard card = Player.Instance.TrialsData.AdventureCard;

        // With no adventure card, there is nothing to wait for, so the action ends immediately
        // through the same callback.
        if(card != null)
        {
            card.Adventure.End(OnAdventureEnd);
        }
        else
        {
            OnAdventureEnd();
        }  
    }

    #endregion //Ancestor

    #region Helper

    /// <summary>
    /// Called when the adventure has ended
    /// </summary>
    private void OnAdventureEnd()
    {
        EndAction();
    }
    #endregion //Helper
}
