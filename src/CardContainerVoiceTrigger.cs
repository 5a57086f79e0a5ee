/*
 * Posts the configured voice trigger to the Voice singleton each time a card arrives in the
 * sibling container.
 */
using UnityEngine;

[RequireComponent( typeof( CardContainer ) )]
public class CardContainerVoiceTrigger: MonoBehaviour
{
	[SerializeField]
	Voice.Trigger m_arrivedTrigger;

	void Awake()
	{
		CardContainer container = GetComponent<CardContainer>();

		container.CardArrivedEvent += OnCardArrived;
	}

	void OnCardArrived( Card a_card )
	{
		Voice.Instance.PostTrigger( m_arrivedTrigger );
	}
}
