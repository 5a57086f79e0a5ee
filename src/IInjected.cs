/// <summary>
/// A component of a card that can carry conditions put into it from outside; their keywords count
/// for the card while the injection is enabled.
/// </summary>
public interface IInjected
{
    bool IsInjectionEnabled { get; }

    ConditionInjection Injection { get; }
}
