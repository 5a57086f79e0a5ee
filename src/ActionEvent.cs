/// <summary>
/// The event an action reports through a StimulusAction.
/// </summary>
public enum ActionEvent
{
	None,
}
