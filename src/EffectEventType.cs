/// <summary>
/// When an effect event fires: the default moment, when its owner starts, or when it stops.
/// </summary>
public enum EffectEventType
{
	Default,
	Start,
	Stop,
}
