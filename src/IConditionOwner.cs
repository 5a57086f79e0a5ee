/// <summary>
/// Marks a component that owns conditions; a Condition finds its owner among its parents.
/// </summary>
public interface IConditionOwner
{
}
