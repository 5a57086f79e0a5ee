/// <summary>
/// Owns the card processor that queues the activation of cards it starts.
/// </summary>
public interface ICardProcessorOwner
{
	CardProcessor CardProcessor { get; }
}
