using UnityEngine;

/// <summary>
/// Shows the health of one combatant: the fill widget is as wide as the share of health left.
/// </summary>
public class HealthBar : MonoBehaviour
{
	[SerializeField] private UIWidget m_fill;
	[SerializeField] private int m_fullWidth = 200;

	private Destroyable m_target;

	/// <summary>
	/// The combatant shown; none leaves the bar empty.
	/// </summary>
	public Destroyable Target
	{
		get { return m_target; }
		set
		{
			m_target = value;
			Refresh();
		}
	}

	private void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		if (m_fill != null)
		{
			float ratio = m_target != null ? m_target.HealthRatio : 0.0f;
			m_fill.width = Mathf.RoundToInt(m_fullWidth * ratio);
		}
	}
}
