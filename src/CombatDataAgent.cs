/// <summary>
/// Carries the combat settings (CombatTask.CombatData) through the pre-combat events.
/// </summary>
public class CombatDataAgent : ValueTypeAgent<CombatTask.CombatData>
{
}
