/// <summary>
/// The component that carries one change of a ModifiableFloat stat.
/// </summary>
public class ModifiableFloatStatModification : StatModification<ModifiableFloat>
{
}
