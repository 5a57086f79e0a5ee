/// <summary>
/// The component that carries one change of a int stat.
/// </summary>
public class IntStatModification : StatModification<int>
{
}
