/// <summary>
/// The target that combat effects are applied to.
/// </summary>
public class CombatTarget
{
	private readonly Targetable m_targetable;

	public CombatTarget(Targetable a_targetable)
	{
		m_targetable = a_targetable;
	}

	public Targetable Targetable { get { return m_targetable; } }
}
