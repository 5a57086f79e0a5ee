using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion.Serialization;
using UnityEngine;

/// <summary>
/// Check whether the source chance type is equal to the target type
/// </summary>
[Name("Chance Result")]
public class ConditionTaskChance : ConditionTask
{
    #region Parameters

    [SerializeField, HideInInspector]
    public BBParameter<ChanceType> m_sourceChanceType;
    [SerializeField, HideInInspector]
    public ChanceType m_chanceType;

    #endregion

    /// <summary>
    /// Called whenever the condition gets checked.
    /// </summary>
    protected override bool OnCheck()
    {
        // Compares the chance result held on the blackboard with the fixed expected type.
        return m_sourceChanceType.value == m_chanceType;
    }

    //Called to get the info that is shown in the NC editor...
    protected override string info
    {
        // Uses the parameter's name, so the editor shows the variable rather than its current
        // value.
        get { return m_sourceChanceType.name + " is " + m_chanceType; }
    }
}
