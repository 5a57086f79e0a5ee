/// <summary>
/// An action an actor runs while knocked down. IsProne is true while the actor is still dropping
/// into the prone pose; once it lies on the ground it reads false, and from then on the actor
/// counts as a prone target (see TargetUtils.IsTargetProne).
/// </summary>
public interface IActionProne
{
	bool IsProne { get; }
}
