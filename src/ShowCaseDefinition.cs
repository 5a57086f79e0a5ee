using System;
using UnityEngine;

/// <summary>
/// How a unit or item is showcased when it is introduced: the camera shot and the light rig,
/// with overrides for particular cards.
/// </summary>
public class ShowCaseDefinition : MonoBehaviour
{
	[Serializable]
	public class CardOverride
	{
		public string CardId;
		public AnimatedCamera Camera;
		public ShowCaseLightRig LightRig;
	}

	[SerializeField] private AnimatedCamera m_camera;
	[SerializeField] private ShowCaseLightRig m_lightRig;
	[SerializeField] private CardOverride[] m_cardOverrides = new CardOverride[0];

	/// <summary>
	/// The shot and rig for the card; either may be null when none is set.
	/// </summary>
	public void GetVariables(Card a_card, out AnimatedCamera a_camera, out ShowCaseLightRig a_lightRig)
	{
		a_camera = m_camera;
		a_lightRig = m_lightRig;

		if (a_card == null || a_card.CardData == null)
		{
			return;
		}

		foreach (CardOverride cardOverride in m_cardOverrides)
		{
			if (cardOverride.CardId == a_card.CardData.Id)
			{
				if (cardOverride.Camera != null)
				{
					a_camera = cardOverride.Camera;
				}
				if (cardOverride.LightRig != null)
				{
					a_lightRig = cardOverride.LightRig;
				}
				return;
			}
		}
	}
}
