/*
 * Shows a copy of a card inside a cutscene and fires named card effects after a delay. Init builds
 * the instance in the deck's display container and reparents it here. Play restarts the object's
 * Animation and schedules the effects. OnDestroy removes the instance from its container and
 * destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneCard : MonoBehaviour
{
	[SerializeField]
	private Card m_card;

	[SerializeField]
	private string[] m_triggerEffects;

	private Card m_cardInstance;

	[SerializeField]
	private float m_triggerEffectsDelay = 7f;

	private void OnDestroy()
    {
        if(m_cardInstance != null)
        {
            if(m_cardInstance.Container != null)
            {
                m_cardInstance.Container.Cards.Remove(m_cardInstance);
            }
            Destroy(m_cardInstance.gameObject);
        }
    }

	public void Init()
    {
		// Create our card from the container
		m_cardInstance = Card.Create(m_card.CardData, DeckManager.Instance.DisplayContainer, true);
		m_cardInstance.transform.SetParent(transform);
		m_cardInstance.transform.localScale = Vector3.one;
		m_cardInstance.transform.localPosition = Vector3.zero;
		// The card is turned 180 degrees about Y and Z relative to this object.
		m_cardInstance.transform.localRotation = Quaternion.Euler(0f, 180f, 180f);
    }

	public void Play()
    {
        var _animation = GetComponent<Animation>();
        if(_animation != null)
        {
            _animation.Stop();
            _animation.Play();
        }

        // Trigger any effects after a specified amount of time
        CancelInvoke();
        Invoke("TriggerEffects", m_triggerEffectsDelay);
    }

	private void TriggerEffects()
	{
        // Uses the card instance, so Init must have run before the delayed call fires.
        for(int i = 0; i < m_triggerEffects.Length; i++)
        {
            m_cardInstance.TriggerEffect(m_triggerEffects[i]);
        }
	}
}
