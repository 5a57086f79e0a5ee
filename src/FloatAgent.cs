/// <summary>
/// Carries a float through an event.
/// </summary>
public class FloatAgent : ValueTypeAgent<float>
{
}
