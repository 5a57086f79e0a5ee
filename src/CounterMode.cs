/// <summary>
/// How a counter went: None until it meets an attack, Counter when it turned the attack back,
/// Block when the attack could only be blocked.
/// </summary>
public enum CounterMode
{
	None,
	Counter,
	Block,
}
