/// <summary>
/// Something that can be showcased when it is introduced.
/// </summary>
public interface IShowcaseable
{
}
