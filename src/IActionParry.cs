/// <summary>
/// An attack that can be parried. While its parry window is open ParryTime holds the time it
/// opened; a counter during the window calls Counter.
/// </summary>
public interface IActionParry
{
	float? ParryTime { get; }
	bool CanCounter { get; }
	bool CanBePaused { get; }
	void Counter(bool a_pause);
	void CounterCancel();
}
