/// <summary>
/// Anything that names a selection: the static UISelection calls act on the selection of the
/// object's category.
/// </summary>
public interface IUISelectionObject
{
    SelectionCategory SelectionCategory { get; set; }
}
