/// <summary>
/// The independent selections of the interface. Each category has its own UISelection, so a group
/// of one category never takes the selection of another.
/// </summary>
public enum SelectionCategory
{
    Main,
}
