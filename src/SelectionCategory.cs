/// <summary>
/// The independent selections of the interface. Each category has its own UISelection, so a group
/// of one category never takes the selection of another. The input goes to the selection of the
/// highest category that has a selected group.
/// </summary>
public enum SelectionCategory
{
    Main,

    /// <summary>
    /// The pause menu's, over the game's own selection, which it leaves as it is.
    /// </summary>
    Pause,
}
