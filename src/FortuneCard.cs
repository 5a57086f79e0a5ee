using ParadoxNotion;
using UnityEngine;

/// <summary>
/// A gain or a pain: a card whose Fortune (a component on the card) changes a player stat when the
/// card is drawn. Its title and description are read from the fortune's task when the card has
/// none of its own.
/// </summary>
public class FortuneCard : Card
{
	public enum FortuneType
	{
		Gain,
		Pain
	}

	[SerializeField]
	private Fentera.Data.CardData m_cardData = null;

	[SerializeField]
	private FortuneType m_type = FortuneType.Gain;

	[SerializeField]
	private StringLink m_subTitle = new StringLink();

	/// <summary>
	/// The effect that plays on each reward card of this fortune as it is dealt into view.
	/// </summary>
	[SerializeField]
	private string m_revealSound = string.Empty;

	private Fortune m_fortune;

	public override Fentera.Data.CardData CardData
	{
		get
		{
			return m_cardData;
		}
		protected set
		{
			m_cardData = value;
		}
	}

	public override CardType CardType
	{
		get
		{
			return m_type == FortuneType.Gain ? CardType.Gain : CardType.Pain;
		}
	}

	public FortuneType Type
	{
		get
		{
			return m_type;
		}
	}

	public Fortune Fortune
	{
		get
		{
			if (m_fortune == null)
			{
				m_fortune = GetComponent<Fortune>();
			}
			return m_fortune;
		}
	}

	public string RevealSound
	{
		get
		{
			return m_revealSound;
		}
	}

	public IStringLibraryReader SubTitle
	{
		get
		{
			return m_subTitle;
		}
	}

	/// <summary>
	/// The fortune's task changes its stat; the activation ends when it has run.
	/// </summary>
	protected override void OnActivate(System.Action<Card> a_callback)
	{
		Fortune.Execute(() => EndActivate(a_callback));
	}

	/// <summary>
	/// The card's own title when it has a key; else the title the fortune's task gives for this
	/// fortune type (such as "Gain Gold"); else the card's title as it is.
	/// </summary>
	public IStringLibraryReader GetFortuneTitle()
	{
		if (Title != null && Title.HasKey)
		{
			return Title;
		}
		if (Fortune != null && FortuneStringLibrary.Instance != null)
		{
			IFortuneTask fortuneTask = Fortune.GetIFortuneTask();
			if (fortuneTask != null)
			{
				IStringLibraryReader title = fortuneTask.GetTitle(m_type, FortuneStringLibrary.Instance);
				if (title != null)
				{
					return title;
				}
			}
		}
		return Title;
	}

	/// <summary>
	/// The subtitle when it has a key; else the name of the fortune type (Gain or Pain).
	/// </summary>
	public IStringLibraryReader GetSubtitle()
	{
		if (m_subTitle != null && m_subTitle.HasKey)
		{
			return m_subTitle;
		}
		FortuneStringLibrary library = FortuneStringLibrary.Instance;
		if (library == null)
		{
			return null;
		}
		return m_type == FortuneType.Gain ? library.Gain : library.Pain;
	}

	/// <summary>
	/// The text of a stat change by a_operation with a_value: adding (or subtracting a negative
	/// value), subtracting, or a ratio up (multiply by more than 1, divide by less) or down. Setting
	/// a value has no text (null).
	/// </summary>
	public static IStringLibraryReader GetOperationString(OperationMethod a_operation, float a_value)
	{
		FortuneStringLibrary library = FortuneStringLibrary.Instance;
		if (library == null)
		{
			return null;
		}
		switch (a_operation)
		{
		case OperationMethod.Add:
			return a_value >= 0f ? library.OperationAdd : library.OperationSubtract;
		case OperationMethod.Subtract:
			return a_value >= 0f ? library.OperationSubtract : library.OperationAdd;
		case OperationMethod.Multiply:
			return a_value >= 1f ? library.OperationAddRatio : library.OperationSubtractRatio;
		case OperationMethod.Divide:
			return a_value <= 1f ? library.OperationAddRatio : library.OperationSubtractRatio;
		default:
			return null;
		}
	}

	/// <summary>
	/// The parameters of the operation text: the amount (a whole amount for adding or subtracting,
	/// a percentage for a ratio) and the name of the changed stat in a_stringLibrary's language.
	/// For example, multiplying by 1.5 gives 50.
	/// </summary>
	public static object[] GetDescriptionParams(OperationMethod a_operation, float a_value, IStringLibraryReader a_typeDescription, StringLibrary a_stringLibrary)
	{
		float amount;
		switch (a_operation)
		{
		case OperationMethod.Add:
		case OperationMethod.Subtract:
			amount = Mathf.Abs(a_value);
			break;
		case OperationMethod.Multiply:
			amount = Mathf.Abs(a_value - 1f) * 100f;
			break;
		case OperationMethod.Divide:
			amount = a_value != 0f ? Mathf.Abs(1f - 1f / a_value) * 100f : 0f;
			break;
		default:
			amount = a_value;
			break;
		}
		object shownAmount = amount;
		if (Mathf.Approximately(amount, Mathf.Round(amount)))
		{
			shownAmount = Mathf.RoundToInt(amount);
		}
		string typeName = a_typeDescription != null ? a_typeDescription.GetValue(a_stringLibrary) : string.Empty;
		return new object[] { shownAmount, typeName };
	}
}
