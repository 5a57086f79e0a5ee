using System;
using NodeCanvas.Framework;

/// <summary>
/// Conditions put into a card from outside it (see IInjected).
/// </summary>
[Serializable]
public class ConditionInjection
{
    public ConditionTask[] m_conditions = new ConditionTask[0];
}
