using System;

using UnityEngine;

/// <summary>
/// A float made of a base value, an offset and a multiplier: Value is (base + offset) *
/// multiplier. A plain float converts to a ModifiableFloat with that base, no offset and a
/// multiplier of 1, and a ModifiableFloat converts back to its Value.
/// </summary>
[Serializable]
public class ModifiableFloat
{
	[SerializeField]
	private float m_baseValue;

	[SerializeField]
	private float m_offset = 0f;

	[SerializeField]
	private float m_multiplier = 1f;

	public ModifiableFloat( float a_baseValue )
	{
		m_baseValue = a_baseValue;
	}

	/// <summary>
	/// For example, base 5, offset 1 and multiplier 2 give 12.
	/// </summary>
	public float Value
	{
		get { return ( m_baseValue + m_offset ) * m_multiplier; }
	}

	/// <summary>
	/// Setting the base keeps the offset and the multiplier.
	/// </summary>
	public float BaseValue
	{
		get { return m_baseValue; }
		set { m_baseValue = value; }
	}

	public float Offset
	{
		get { return m_offset; }
	}

	public float Multiplier
	{
		get { return m_multiplier; }
	}

	public void AddOffset( float a_offset )
	{
		m_offset += a_offset;
	}

	public void AddMultiplier( float a_multiplier )
	{
		m_multiplier += a_multiplier;
	}

	/// <summary>
	/// The sum of the two values, as a new plain value: the parts of either side are not kept.
	/// </summary>
	public static ModifiableFloat operator +( ModifiableFloat a_left, ModifiableFloat a_right )
	{
		return new ModifiableFloat( a_left.Value + a_right.Value );
	}

	public static implicit operator float( ModifiableFloat a_value )
	{
		return a_value.Value;
	}

	public static implicit operator ModifiableFloat( float a_value )
	{
		return new ModifiableFloat( a_value );
	}
}
