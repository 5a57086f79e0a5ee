/// <summary>
/// A state of the deck builder's state machine; it reaches the deck builder it belongs to through
/// DeckBuilder.
/// </summary>
public abstract class DeckBuilderState : SimpleState
{
	private DeckBuilder m_deckBuilder;

	protected DeckBuilder DeckBuilder
	{
		get
		{
			return m_deckBuilder;
		}
	}

	public void Init(DeckBuilder a_deckBuilder)
	{
		m_deckBuilder = a_deckBuilder;
	}
}
