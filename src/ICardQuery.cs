/// <summary>
/// Finds card prefabs by their card id.
/// </summary>
public interface ICardQuery
{
}
