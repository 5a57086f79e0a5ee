using UnityEngine;

/// <summary>
/// The panel shown during a dice roll: the target to reach, the total rolled so far (blank
/// before the first roll lands) and the throws left.
/// </summary>
public class DiceRollStatus : MonoBehaviour
{
	[SerializeField]
	private UILabel m_targetLabel;

	[SerializeField]
	private UILabel m_totalLabel;

	[SerializeField]
	private UILabel m_rollsLabel;

	public void Show(int a_target, int? a_total, int a_rollsLeft)
	{
		m_targetLabel.text = a_target.ToString();
		m_totalLabel.text = a_total.HasValue ? a_total.Value.ToString() : string.Empty;
		m_rollsLabel.text = a_rollsLeft.ToString();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
