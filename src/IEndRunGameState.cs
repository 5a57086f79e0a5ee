/// <summary>
/// A game state that ends a run: it names the end-of-run menu for how the run ended, and the menu
/// to show when there is none.
/// </summary>
public interface IEndRunGameState
{
    Menu DefaultMenu { get; }

    EndRunMenu GetEndRunMenu();
}
