/*
 * Copies one StringLink value into a blackboard variable and ends at once; Validate reports when
 * either parameter is unset.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard")]
[Name("Set String Link")]
public class SetStringLinkTask : ActionTask
{
	[BlackboardOnly]
	public BBParameter<StringLink> m_target = new BBParameter<StringLink>();
	public BBParameter<StringLink> m_value = new BBParameter<StringLink>();

	protected override string info
	{
		get
		{
			return m_target + " = " + m_value;
		}
	}

	protected override void OnExecute()
	{
		// Assigns the value held by m_value to the target variable.
		m_target.value = m_value.value;
		EndAction();
	}

	public override string Validate()
	{
		string validation = base.Validate();
		// A parameter counts as unset when it is null, holds a literal null value, or is bound to
		// a blackboard variable marked none.
		if (m_target == null || (!m_target.useBlackboard && m_target.value == null) || (m_target.useBlackboard && m_target.isNone))
		{
			// Messages after the first are joined with a newline and tab, so every problem lands
			// in one string.
			validation += (!string.IsNullOrEmpty(validation) ? "\n\t" : string.Empty) + name + (node == null ? string.Empty : ("Node " + node.ID)) + " SetStringLinkTask m_target is null or isNone!";
		}
		if (m_value == null || (!m_value.useBlackboard && m_value.value == null) || (m_value.useBlackboard && m_value.isNone))
		{
			validation += (!string.IsNullOrEmpty(validation) ? "\n\t" : string.Empty) + name + (node == null ? string.Empty : ("Node " + node.ID)) + " SetStringLinkTask m_value is null or isNone!";
		}
		return validation;
	}
}
