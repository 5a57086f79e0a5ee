/*
 * Shrinks the Diff of the agent's stat modification. The ratio and cap are chosen by which player
 * stat component sits on the same object, checked in this order: health, max health, food, then
 * gold. Each Apply overload floors Diff times the ratio into a reduction that is held no lower
 * than -max. It subtracts that reduction, then clamps the result so that it never exceeds the
 * original and a loss stays at least 1. Any other stat throws NotSupportedException.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("King's Crown")]
[Category("Bespoke")]
public class KingsCrownTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<float> m_healthRatio;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_healthMax;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_maxHealthRatio;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_maxHealthMax;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_foodRatio;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_foodMax;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_goldRatio;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_goldMax;

    protected override void OnExecute()
    {
        var statModification = agent.Component as StatModification;
        var playerHealth = statModification.GetComponent<PlayerHealthStat>();

        if (playerHealth != null)
        {
            // Health is handled as StatModification<float>, max health as
            // StatModification<ModifiableFloat>, and food and gold as StatModification<int>.
            Apply(statModification as StatModification<float>, m_healthRatio.value, m_healthMax.value);
            EndAction();
            return;
        }

        var playerMaxHealthStat = statModification.GetComponent<PlayerMaxHealthStat>();

        if(playerMaxHealthStat != null)
        {
            Apply(statModification as StatModification<ModifiableFloat>, m_maxHealthRatio.value, m_maxHealthMax.value);
            EndAction();
            return;
        }

        var playerFood = statModification.GetComponent<PlayerFoodStat>();

        if (playerFood != null)
        {
            Apply(statModification as StatModification<int>, m_foodRatio.value, m_foodMax.value);
            EndAction();
            return;
        }

        var playerGold = statModification.GetComponent<PlayerGoldStat>();

        if (playerGold != null)
        {
            Apply(statModification as StatModification<int>, m_goldRatio.value, m_goldMax.value);
            EndAction();
            return;
        }

        throw new System.NotSupportedException();
    }

    private void Apply(StatModification<float> a_statModification, float a_ratio, int a_max)
    {
        float originalDiff = a_statModification.Diff;
        float reduction = Mathf.Max(Mathf.Floor(originalDiff * a_ratio), -a_max);
        // Worked example with Diff -10, ratio 0.5 and max 3: Floor(-5) = -5 is raised to -3, so
        // the result is -10 + 3 = -7. With Diff -1, the reduction is -1 and gives 0, which the Min
        // with Max(-1, -1) pulls back to -1.
        a_statModification.Diff = Mathf.Min(originalDiff - reduction, Mathf.Max(originalDiff, -1f));
    }

    private void Apply(StatModification<int> a_statModification, float a_ratio, int a_max)
    {
        int originalDiff = a_statModification.Diff;
        int reduction = Mathf.Max(Mathf.FloorToInt(originalDiff * a_ratio), -a_max);
        // The integer version uses the same arithmetic. Positive diffs are cut too, without the
        // cap, because -max only bounds negative reductions: Diff +10 at ratio 0.5 gives a
        // reduction of 5 and a result of 5.
        a_statModification.Diff = Mathf.Min(originalDiff - reduction, Mathf.Max(originalDiff, -1));
    }

    private void Apply(StatModification<ModifiableFloat> a_statModification, float a_ratio, int a_max)
    {
        float originalDiff = a_statModification.Diff.Value;
        float reduction = Mathf.Max(Mathf.Floor(originalDiff * a_ratio), -a_max);
        // The wrapped float goes through the same arithmetic and is cast back to ModifiableFloat.
        a_statModification.Diff = (ModifiableFloat)Mathf.Min(originalDiff - reduction, Mathf.Max(originalDiff, -1f));
    }
}
