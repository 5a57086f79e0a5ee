/// <summary>
/// Marks content that the content checks walk and validate.
/// </summary>
public interface IValidatable
{
}
