using System;
using UnityEngine;

/// <summary>
/// A card offering one customisation choice: a gender, an origin, a per-gender style or warpaint,
/// or a sigil or colour by index. Style and warpaint cards can show a colour, whose index the
/// interface sets.
/// </summary>
public class CustomisationCard : Card
{
	public enum CustomisationType
	{
		Gender,
		Origin,
		Style,
		Sigil,
		Colour,
		HairColour,
		Warpaint,
		WarpaintColour,
	}

	[SerializeField]
	private Fentera.Data.CardData m_cardData = null;

	[SerializeField]
	private CustomisationType m_type;

	[SerializeField]
	private PlayerGender m_gender;

	[SerializeField]
	private PlayerEthnicity m_ethnicity;

	/// <summary>
	/// The style or warpaint index within the gender's sets; negative for none.
	/// </summary>
	[SerializeField]
	private int m_genderStyleIndex;

	/// <summary>
	/// The sigil or colour index.
	/// </summary>
	[SerializeField]
	private int m_customisationIndex;

	private int m_displayColourIndex = -1;

	/// <summary>
	/// Raised when the colour shown changes.
	/// </summary>
	public event Action OnColourChanged;

	public override Fentera.Data.CardData CardData
	{
		get { return m_cardData; }
		protected set { m_cardData = value; }
	}

	public override CardType CardType
	{
		get { return global::CardType.Customisation; }
	}

	public CustomisationType Type
	{
		get { return m_type; }
	}

	public PlayerGender Gender
	{
		get { return m_gender; }
	}

	public PlayerEthnicity Ethnicity
	{
		get { return m_ethnicity; }
	}

	public int GenderStyleIndex
	{
		get { return m_genderStyleIndex; }
	}

	public int CustomisationIndex
	{
		get { return m_customisationIndex; }
	}

	/// <summary>
	/// Style (hair colour) and warpaint (warpaint colour) cards can show a colour.
	/// </summary>
	public bool CanHaveColour
	{
		get { return m_type == CustomisationType.Style || m_type == CustomisationType.Warpaint; }
	}

	/// <summary>
	/// The colour shown on the card; -1 for none.
	/// </summary>
	public int DisplayColourIndex
	{
		get { return m_displayColourIndex; }
		set
		{
			if (m_displayColourIndex != value)
			{
				m_displayColourIndex = value;
				if (OnColourChanged != null)
				{
					OnColourChanged();
				}
			}
		}
	}
}
