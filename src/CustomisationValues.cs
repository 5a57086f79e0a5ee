using System;

/// <summary>
/// One value per customisation category (gender, origin, style, sigil, colour, hair colour,
/// warpaint and its colour). A value not yet set is -1. SetValue tells whether a value changed;
/// after MarkAsDirty every category reports a change once.
/// </summary>
public class CustomisationValues
{
	private const int k_unset = -1;

	private static readonly int s_count = Enum.GetValues(typeof(CustomisationCard.CustomisationType)).Length;

	private readonly int[] m_values = new int[s_count];
	private readonly bool[] m_dirty = new bool[s_count];

	public CustomisationValues()
	{
		for (int i = 0; i < s_count; i++)
		{
			m_values[i] = k_unset;
		}
	}

	/// <summary>
	/// Sets the gender and origin; every other category is unset.
	/// </summary>
	public void SetDefaults(int a_gender, int a_origin)
	{
		for (int i = 0; i < s_count; i++)
		{
			m_values[i] = k_unset;
			m_dirty[i] = false;
		}
		m_values[(int)CustomisationCard.CustomisationType.Gender] = a_gender;
		m_values[(int)CustomisationCard.CustomisationType.Origin] = a_origin;
	}

	/// <summary>
	/// Takes every value from the profile's customisation data.
	/// </summary>
	public void SetToCurrentValues()
	{
		var data = ProfileManager.Instance.Profile.CustomisationData;
		SetValue(CustomisationCard.CustomisationType.Gender, data.Gender);
		SetValue(CustomisationCard.CustomisationType.Origin, data.Ethnicity);
		SetValue(CustomisationCard.CustomisationType.Style, data.Style);
		SetValue(CustomisationCard.CustomisationType.Sigil, data.Sigil);
		SetValue(CustomisationCard.CustomisationType.Colour, data.Colour);
		SetValue(CustomisationCard.CustomisationType.HairColour, data.HairColour);
		SetValue(CustomisationCard.CustomisationType.Warpaint, data.Warpaint);
		SetValue(CustomisationCard.CustomisationType.WarpaintColour, data.WarpaintColour);
	}

	public int GetValue(CustomisationCard.CustomisationType a_type)
	{
		return m_values[(int)a_type];
	}

	/// <summary>
	/// True when the value changed, or the category was marked dirty.
	/// </summary>
	public bool SetValue(CustomisationCard.CustomisationType a_type, int a_value)
	{
		int index = (int)a_type;
		bool changed = m_values[index] != a_value || m_dirty[index];
		m_values[index] = a_value;
		m_dirty[index] = false;
		return changed;
	}

	/// <summary>
	/// Takes the category's value from a_values.
	/// </summary>
	public bool SetValue(CustomisationCard.CustomisationType a_type, CustomisationValues a_values)
	{
		return SetValue(a_type, a_values.GetValue(a_type));
	}

	/// <summary>
	/// Makes every category report a change at its next SetValue.
	/// </summary>
	public void MarkAsDirty()
	{
		for (int i = 0; i < s_count; i++)
		{
			m_dirty[i] = true;
		}
	}

	public bool IsEqualTo(CustomisationValues a_values)
	{
		for (int i = 0; i < s_count; i++)
		{
			if (m_values[i] != a_values.m_values[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes every value from a_values.
	/// </summary>
	public void Apply(CustomisationValues a_values)
	{
		for (int i = 0; i < s_count; i++)
		{
			SetValue((CustomisationCard.CustomisationType)i, a_values.m_values[i]);
		}
	}
}
