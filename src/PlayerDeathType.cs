/// <summary>
/// How a run ended for the player. None while the player lives; Combat for a death in combat,
/// Wounds for one outside combat, Starvation for one from hunger, Forfeit when the run was given
/// up.
/// </summary>
public enum PlayerDeathType
{
    None,
    Combat,
    Wounds,
    Starvation,
    Forfeit
}
