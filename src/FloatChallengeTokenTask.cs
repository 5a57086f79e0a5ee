/*
 * Floats or lands the challenge tokens through TokenManager depending on the chosen mode, then
 * ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Float Challenge Tokens")]
[Category("Challenge")]
public class FloatChallengeTokenTask : ActionTask
{
    public enum InternalFloatType
    {
        FloatTokens,
        LandTokens
    }

    [SerializeField, HideInInspector] public InternalFloatType m_floatType = InternalFloatType.FloatTokens;

    protected override string info
    {
        get { return m_floatType == InternalFloatType.FloatTokens ? "Float challenge tokens" : "Land challenge tokens"; }
    }

    protected override void OnExecute()
    {
        // FloatTokens maps to true and LandTokens to false.
        TokenManager.Instance.FloatChallengeTokens(m_floatType == InternalFloatType.FloatTokens);
        EndAction();
    }
}
