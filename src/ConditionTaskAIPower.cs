using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Determines if the AIController is of the correct power level
/// </summary>
public class ConditionTaskAIPower : ConditionTask<AIController>
{
    ///----------------------------------------------------------------------------------------------

    #region Parameters

    [SerializeField, HideInInspector]
    public int m_power;

    #endregion

    protected override string info
    {
        get { return "AI power is " + m_power; }
    }

    protected override bool OnCheck()
    {
        // Exact match only, so a controller with higher or lower power fails.
        return agentObject.Power == m_power;
    }

}
