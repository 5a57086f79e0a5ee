/// <summary>
/// The game's buttons. Each of the player's actions is named after one; Count ends the list and
/// stands for no button.
/// </summary>
public enum InputButton
{
    Up,
    Down,
    Left,
    Right,
    Attack,
    Stun,
    Weapon,
    Artifact,
    Companion,
    Counter,
    Dodge,
    Prone,
    KBMRun,
    OrbitUp,
    OrbitDown,
    OrbitLeft,
    OrbitRight,
    Inspect,
    Pause,
    Count
}
