/// <summary>
/// An action that makes its actor more or less attractive as a target while it runs. The offset
/// is added to the target score, where lower scores win.
/// </summary>
public interface IActionTargetScore
{
	float GetTargetScoreOffset(ActionMelee.Mode a_mode);
}
