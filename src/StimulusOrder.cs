/*
 * Wraps an order string given at construction, exposed read-only as Order.
 */
using UnityEngine;

//================================================================================

public class StimulusOrder : Stimulus
{
	private string m_order = null;

	public StimulusOrder(string a_order)
	{
		m_order = a_order;
	}
	
	public string Order { get { return m_order; } }
}
