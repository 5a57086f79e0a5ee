/// <summary>
/// Carries an int through an event.
/// </summary>
public class IntAgent : ValueTypeAgent<int>
{
}
