/*
 * Advances the map's player counter without real movement, one step at a time. The
 * fuel-consumption callback of each step starts the next one, and the action ends after the last
 * step.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Fake Move")]
[Category("Map")]
public class FakeMoveTask : ActionTask
{
    [SerializeField, HideInInspector] public BBParameter<int> m_steps = 1;
    [SerializeField, HideInInspector] public BBParameter<bool> m_ignoreCompanion = false;
    private int m_remainingSteps;

    protected override void OnExecute()
    {
        // Copied so the countdown does not change the parameter. A value of zero or less ends the
        // action immediately.
        m_remainingSteps = m_steps.value;

        NextStep();
    }

    private void NextStep()
    {
        if (m_remainingSteps > 0)
        {
            m_remainingSteps--;

            PlayerCounter map = Map.Instance.PlayerCounter;

            map.Step(1, false);
            // When m_ignoreCompanion is true, info describes the companion as not healed.
            map.TryConsumeFuel(NextStep, m_ignoreCompanion);
        }
        else
        {
            EndAction();
        }
    }

    protected override string info
    {
        get { return "Fake move " + m_steps + " steps. Companion will be " + (m_ignoreCompanion ? "not healed" : "healed"); }
    }
}
