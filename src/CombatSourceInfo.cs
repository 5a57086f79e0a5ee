/// <summary>
/// Who applied a combat effect and how it reached its target.
/// </summary>
public class CombatSourceInfo
{
	private readonly Targetable m_source;
	private readonly CombatSource m_type;

	public CombatSourceInfo(Targetable a_source, CombatSource a_type)
	{
		m_source = a_source;
		m_type = a_type;
	}

	public Targetable Source { get { return m_source; } }
	public CombatSource Type { get { return m_type; } }
}
