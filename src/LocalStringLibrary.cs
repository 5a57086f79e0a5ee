/// <summary>
/// The string library of one object (a card, an encounter, a menu), as opposed to the game-wide
/// libraries such as GlobalStringLibrary.
/// </summary>
public class LocalStringLibrary : StringLibrary
{
}
