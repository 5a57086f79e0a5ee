using UnityEngine;

/// <summary>
/// The effects a container plays when a card arrives in it or leaves it, used for deals that do
/// not name their own (Card.DealData.ContainerArriveEffect/ContainerLeaveEffect left null).
/// </summary>
public class CardContainerEffectConfig : ScriptableObject
{
	[SerializeField]
	private string m_arriveEffect = "card_arrive";

	[SerializeField]
	private string m_leaveEffect = "card_leave";

	public string ArriveEffect
	{
		get
		{
			return m_arriveEffect;
		}
	}

	public string LeaveEffect
	{
		get
		{
			return m_leaveEffect;
		}
	}
}
