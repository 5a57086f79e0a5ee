using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on a collider that belongs to another object (a model part): the mouse and trigger
/// messages the collider gets are passed on to the subscribed objects.
/// </summary>
public class ColliderProxy : MonoBehaviour
{
	private readonly List<GameObject> m_subscribers = new List<GameObject>();

	public void Subscribe(GameObject a_subscriber)
	{
		if (!m_subscribers.Contains(a_subscriber))
		{
			m_subscribers.Add(a_subscriber);
		}
	}

	private void OnMouseEnter()
	{
		Forward("OnMouseEnter", null);
	}

	private void OnMouseExit()
	{
		Forward("OnMouseExit", null);
	}

	private void OnMouseDown()
	{
		Forward("OnMouseDown", null);
	}

	private void OnMouseUp()
	{
		Forward("OnMouseUp", null);
	}

	private void OnTriggerEnter(Collider a_other)
	{
		Forward("OnTriggerEnter", a_other);
	}

	private void OnTriggerExit(Collider a_other)
	{
		Forward("OnTriggerExit", a_other);
	}

	private void Forward(string a_message, object a_value)
	{
		for (int i = m_subscribers.Count - 1; i >= 0; i--)
		{
			if (m_subscribers[i] == null)
			{
				m_subscribers.RemoveAt(i);
			}
			else
			{
				m_subscribers[i].SendMessage(a_message, a_value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
