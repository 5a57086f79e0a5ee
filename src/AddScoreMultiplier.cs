/*
 * Action that shifts one of the Challenge singleton's six score multipliers by a blackboard float,
 * adding it in Apply mode and subtracting it in Revert mode, so a Revert with the same value
 * undoes an earlier Apply. The multiplier type picks which Challenge property changes, and the
 * action ends at once unless the type is unrecognised.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Add Score Multiplier")]
public class AddScoreMultiplier : ActionTask
{
    [Serializable]
    public enum Mode
    {
        Apply = 0,
        Revert,
    }

    [Serializable]
    public enum ScoreMultiplierType
    {
        Global = 0,
        Trials,
        Equipment,
        Blessings,
        Curses,
        Adventures,
    }

    [SerializeField, HideInInspector]
    public Mode m_mode;

    [SerializeField, HideInInspector]
    public ScoreMultiplierType m_multiplierType;

    [SerializeField, HideInInspector]
    public BBParameter<float> m_multiplier;

    // Task overrides

    protected override string info => string.Format("{0} {1} x{2}", m_mode == Mode.Apply ? "Add" : "Remove", m_multiplierType, m_multiplier.value);

    protected override void OnExecute()
    {
        float multiplier = m_multiplier.value;

        // Reverting negates the amount: a multiplier of 0.5 adds -0.5, taking a total that Apply
        // raised from 1 to 1.5 back to 1.
        if (m_mode == Mode.Revert)
            multiplier = -multiplier;

        switch (m_multiplierType)
        {
            case ScoreMultiplierType.Global:
                Challenge.Instance.ScoreMultiplierGlobal += multiplier;
                break;
            case ScoreMultiplierType.Trials:
                Challenge.Instance.ScoreMultiplierTrials += multiplier;
                break;
            case ScoreMultiplierType.Equipment:
                Challenge.Instance.ScoreMultiplierEquipment += multiplier;
                break;
            case ScoreMultiplierType.Blessings:
                Challenge.Instance.ScoreMultiplierBlessings += multiplier;
                break;
            case ScoreMultiplierType.Curses:
                Challenge.Instance.ScoreMultiplierCurses += multiplier;
                break;
            case ScoreMultiplierType.Adventures:
                Challenge.Instance.ScoreMultiplierAdventures += multiplier;
                break;
            // Reached only for a value outside the six listed, such as a cast integer; the throw
            // means EndAction is not called.
            default:
                throw new NotSupportedException();
        }

        EndAction();
    }
}
