/*
 * Supplies localised text for Keyword values from five serialized links resolved against the
 * string library on this GameObject. Start registers Localise with LocalisationManager for the
 * Keyword type; Localise casts the object, picks the keyword's link and reads its value.
 */
using UnityEngine;

[RequireComponent(typeof(LocalStringLibrary))]
public class KeywordStringLibrary : MonoBehaviour, IStringLibraryOwner
{
	[SerializeField]
	private StringLink m_gold;

	[SerializeField]
	private StringLink m_food;
	
	[SerializeField]
	private StringLink m_health;
	
	[SerializeField]
	private StringLink m_maxHealth;
	
	[SerializeField]
	private StringLink m_equipment;

	private void Start()
	{
		LocalisationManager.Instance.Add( typeof( Keyword ), Localise );
	}

	public string Localise( object a_object, StringLibrary a_lib )
	{
		Keyword value = (Keyword)a_object;
		StringLink link = GetStringLink( value );
		// Uses this component's own library; the a_lib argument is not read.
		return link.GetValue( StringLibrary );
	}

	private StringLink GetStringLink( Keyword a_keyword )
	{
		switch( a_keyword )
		{
		default:
			// Keyword values without a link, such as an integer cast to the enum, throw
			// NotSupportedException.
			throw new global::System.NotSupportedException();
		case Keyword.Gold:
			return m_gold;
		case Keyword.Food:
			return m_food;
		case Keyword.Health:
			return m_health;
		case Keyword.MaxHealth:
			return m_maxHealth;
		case Keyword.Equipment:
			return m_equipment;
		}
	}
	
	public StringLibrary StringLibrary{ get { return GetComponent<StringLibrary>(); } }
}
