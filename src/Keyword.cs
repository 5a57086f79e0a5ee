/// <summary>
/// The game terms that cards, tasks and traits are tagged with, for their icons and help texts.
/// </summary>
public enum Keyword
{
    Gold,
    Food,
    Health,
    MaxHealth,
    Equipment,
    Defence,
    Poison,
    Gain,
    Pain,
    Blessing,
    Curse,
    Monster,
    Combat,
    Chance,
    Dice,
    Wheel,
    Pendulum,
    Peek,
    MapReveal,
    Exit,
    s_ActivatableCampfirePower
}
