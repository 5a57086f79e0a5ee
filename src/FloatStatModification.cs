/// <summary>
/// The component that carries one change of a float stat.
/// </summary>
public class FloatStatModification : StatModification<float>
{
}
