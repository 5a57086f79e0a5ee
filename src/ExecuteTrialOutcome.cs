/*
 * Runs the outcome of the task's card when that card is a TrialCard, and ends the action when the
 * outcome callback fires. For any other card, or none, it ends immediately.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Execute Trial Outcome")]
[Category("Trials")]
public class ExecuteTrialOutcome : ActionTaskCard
{
    public override IEnumerable<string> IconNames
    {
        get
        {
            yield return "task_trial";
        }
    }

    protected override void OnExecute()
    {
        TrialCard trial = this.Card as TrialCard;

        if (trial != null)
        {
            trial.ExecuteTrialOutcome(OnOutcomeComplete);
        }
        else
        {
            // Passing null routes this case through the same completion path as a real outcome.
            OnOutcomeComplete(null);
        }
    }

    private void OnOutcomeComplete(TrialOutcome a_outcome)
    {
        this.EndAction();
    }

    protected override string info
    {
        get { return "Execute Trial Outcome on " + agentInfo; }
    }
}
