/// <summary>
/// Gives every state the same deck builder through Init, so each state can reach it.
/// </summary>
public class DeckBuilderStateMachine : SimpleStateMachine<DeckBuilderState>
{
    public void Init(DeckBuilder a_deckBuilder)
    {
        foreach (DeckBuilderState state in States)
        {
            state.Init(a_deckBuilder);
        }
    }
}
