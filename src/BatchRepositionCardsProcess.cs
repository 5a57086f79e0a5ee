using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Repositions several containers, each one after its own random delay between MinDelay and
/// MaxDelay. CardManager updates it every frame; when every container has started and all their
/// cards are in place, Update returns true and Complete runs the callback.
/// </summary>
public class BatchRepositionCardsProcess
{
	public class Data
	{
		public List<CardContainer> Containers = new List<CardContainer>();

		public float Duration = Card.DefaultDealDuration;

		public float MinDelay;

		public float MaxDelay;

		/// <summary>
		/// Name of the CardManager flight path each container's cards take; null or empty flies
		/// straight.
		/// </summary>
		public System.Func<CardContainer, string> GetFlightPath;

		/// <summary>
		/// Called for each container when its cards start moving.
		/// </summary>
		public System.Action<CardContainer> OnReposition;

		/// <summary>
		/// Name of the effect each container plays when its cards start moving.
		/// </summary>
		public System.Func<CardContainer, string> GetContainerEffect;

		public System.Action Callback;
	}

	private Data m_data;

	private float[] m_delays;

	private bool[] m_started;

	private int m_startedCount;

	private int m_arrivedCount;

	private float m_time;

	public BatchRepositionCardsProcess(Data a_data)
	{
		m_data = a_data;
		int count = a_data.Containers.Count;
		m_delays = new float[count];
		m_started = new bool[count];
		for (int i = 0; i < count; i++)
		{
			m_delays[i] = Random.Range(a_data.MinDelay, a_data.MaxDelay);
		}
	}

	/// <summary>
	/// Starts the containers whose delay has passed. True once every container's cards are in
	/// place.
	/// </summary>
	public bool Update()
	{
		m_time += Time.deltaTime;
		for (int i = 0; i < m_data.Containers.Count; i++)
		{
			if (!m_started[i] && m_time >= m_delays[i])
			{
				m_started[i] = true;
				m_startedCount++;
				StartContainer(m_data.Containers[i]);
			}
		}
		return m_startedCount == m_data.Containers.Count && m_arrivedCount == m_data.Containers.Count;
	}

	public void Complete()
	{
		if (m_data.Callback != null)
		{
			m_data.Callback();
		}
	}

	private void StartContainer(CardContainer a_container)
	{
		if (m_data.OnReposition != null)
		{
			m_data.OnReposition(a_container);
		}
		if (m_data.GetContainerEffect != null)
		{
			a_container.TriggerEffect(m_data.GetContainerEffect(a_container));
		}
		FlightPath flightPath = null;
		if (m_data.GetFlightPath != null)
		{
			string name = m_data.GetFlightPath(a_container);
			if (!string.IsNullOrEmpty(name))
			{
				flightPath = CardManager.Instance.GetCardFlightPath(name);
			}
		}
		a_container.RepositionCards(m_data.Duration, flightPath, delegate
		{
			m_arrivedCount++;
		});
	}
}
