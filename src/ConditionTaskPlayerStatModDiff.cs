/*
 * Three conditions compare the Diff of a stat modification against a blackboard value, one each
 * for float, int and ModifiableFloat stats. Each passes when the diff is at least, or at most,
 * that value, and both comparisons are inclusive.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Category("PlayerStatModification")]
[Name("Diff (Float)")]
public class ConditionTaskPlayerStatModDiffFloat : ConditionTask<StatModification<float>>
{
    /// <summary>
    /// Selects an inclusive comparison: with a value of 3, a diff of 3 passes under either choice.
    /// </summary>
    public enum CheckType
    {
        GreaterEqual,
        LessEqual
    }
	
    [SerializeField, HideInInspector]
    public CheckType m_checkType;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_value = new BBParameter<float>();
	
	protected override bool OnCheck()
	{
        float diff = agentObject.Diff;
		float val = m_value.value;

        switch (m_checkType)
        {
            case CheckType.GreaterEqual:
                return diff >= val;

            case CheckType.LessEqual:
                return diff <= val;

            // Reached only for a CheckType value outside the two declared members, such as one
            // cast from an integer.
            default:
                throw new System.NotSupportedException();
        }
	}
}

[Category("PlayerStatModification")]
[Name("Diff (Int)")]
public class ConditionTaskPlayerStatModDiffInt : ConditionTask<StatModification<int>>
{
    public enum CheckType
    {
        GreaterEqual,
        LessEqual
    }

    [SerializeField, HideInInspector]
    public CheckType m_checkType;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override bool OnCheck()
    {
        // Integer comparison with no rounding: a diff of 2 against a value of 2 passes both
        // GreaterEqual and LessEqual.
        int diff = agentObject.Diff;
        int val = m_value.value;

        switch (m_checkType)
        {
            case CheckType.GreaterEqual:
                return diff >= val;

            case CheckType.LessEqual:
                return diff <= val;

            // As in the float version, this is thrown for enum values that are not declared.
            default:
                throw new System.NotSupportedException();
        }
    }
}

[Category("PlayerStatModification")]
[Name("Diff (Modifiable Float)")]
public class ConditionTaskPlayerStatModDiffModifiableFloat : ConditionTask<StatModification<ModifiableFloat>>
{
    public enum CheckType
    {
        GreaterEqual,
        LessEqual
    }

    [SerializeField, HideInInspector]
    public CheckType m_checkType;
    /// <summary>
    /// The threshold is a plain float even though the stat is a ModifiableFloat; it is compared
    /// only against the diff's Value.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<float> m_value = new BBParameter<float>();

    protected override bool OnCheck()
    {
        float diff = agentObject.Diff.Value;
        float val = m_value.value;

        switch (m_checkType)
        {
            case CheckType.GreaterEqual:
                return diff >= val;

            case CheckType.LessEqual:
                return diff <= val;

            default:
                throw new System.NotSupportedException();
        }
    }
}
