using System.Linq;

/// <summary>
/// Passes when every condition on its child objects passes (and so when it has none).
/// </summary>
public class ConditionAND : Condition
{
	public override bool Check()
	{
		return ObjectUtils.GetChildren<Condition>(transform).All(c => c.Check());
	}
}
