/*
 * Tilts the cards of the sibling container with the right stick of the active InControl device,
 * easing the stick reading each frame and applying that tilt on top of the container's own
 * rotation for each card not moving to a target.
 */
using UnityEngine;
using InControl;

[RequireComponent( typeof( CardContainer ) )]
public class CardContainerCardOrbit: MonoBehaviour
{
	CardContainer m_container;

	Vector2 m_smoothStick = Vector2.zero;

	void Start()
	{
		m_container = GetComponent<CardContainer>();
	}

	void Update()
	{
		float smoothing = 10;

		if( m_container.Cards.Count <= 0 )
		{
			return;
		}

		var control = InputManager.ActiveDevice;
		Vector2 stickValue = new Vector2( control.RightStickX, control.RightStickY );

		Vector2 diff = stickValue - m_smoothStick;
		// Exponential easing: at 60 fps each step closes about one sixth of the gap (diff × 1/60 ×
		// 10).
		Vector2 step = diff * Time.deltaTime * smoothing;

		m_smoothStick += step;		

		var virtualCameraRotation = Quaternion.Euler( (m_smoothStick.y)*-35, 0, m_smoothStick.x*-40);

		for( int i = 0; i < m_container.Cards.Count; ++i )
		{
			var card = m_container.Cards[i];

			if( ! card.MotionController.HasTarget )
			{
				var cardRotation = m_container.GetCardRotation( card,  m_container.Cards, i );

				card.transform.localRotation = virtualCameraRotation * cardRotation;
			}
		}
	}
}
