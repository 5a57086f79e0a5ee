/// <summary>
/// How a stat takes a change: at once, or held in its queue until ApplyQueue.
/// </summary>
public enum StatMode
{
	Instant,
	Queue,
}
