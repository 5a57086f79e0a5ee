/*
 * Represents a spawner card for monsters that derives its type strings, default sting,
 * creature-type mask, suit icon and per-template icons from its spawner prefab and primary AIRef.
 * It also decides subtype equality by comparing creature references. It adds an editor validation
 * rule requiring face art and brimstone face art to be set together.
 */
using UnityEngine;

public class MonsterCard : SpawnerCard
{
	//------------------------------------------------------------------------
	[SerializeField] Fentera.Data.CardData m_cardData;

	[SerializeField]
	bool m_hideSuitName;

	[Tooltip("The category (1, 2, 3...) of monster within faction (Steel, Blight) and type (Base, Advanced, Elite) used for monster drawing logic.")]
	[SerializeField]
	int m_monsterCategory;

	//------------------------------------------------------------------------
	public override Fentera.Data.CardData CardData
	{
		get {
			return m_cardData;
		}
		
		protected set {
			m_cardData = value;
		}
	}

	
	//------------------------------------------------------------------------
	public override CardType CardType
	{
		get {
			return global::CardType.Monster;
		}
	}
	//------------------------------------------------------------------------
	public override IStringLibraryReader SimpleTypeDesc
	{
		get {
			return GlobalStrings.Instance.Monster;
		}
	}

	//------------------------------------------------------------------------
	public override IStringLibraryReader CardTypeString
	{
		get {
			return GlobalStrings.Instance.Monster;
		}
	}

	//------------------------------------------------------------------------
	public bool HideSuitName
	{
		get {
			return m_hideSuitName;
		}
	}
	
	//------------------------------------------------------------------------
	public int MonsterCategory
	{
		get {
			return m_monsterCategory;
		}
	}

	//------------------------------------------------------------------------
	public override string Sting
	{
		get {
			// Only an empty base sting falls back to a team default. A boss appends the suffix to
			// whatever was chosen, so an enemy boss gets sting_enemy_boss and a friendly boss gets
			// sting_friend_boss.
			var sting = base.Sting;
			if ( string.IsNullOrEmpty( sting ) )
			{
				// Set based on type.
				switch ( Team )
				{
					case TeamType.Enemy:
						sting = "sting_enemy";
					break;
					
					case TeamType.Player:
						sting = "sting_friend";
					break;
				}

				if ( PrimaryAIRef.Boss )
				{
					sting += "_boss";
				}
			}

			return sting;
		}
	}

	//------------------------------------------------------------------------
	public override object[] DetailedTypeDescParams
	{
		get {
			// Supplies two parameters: the creature label read through the AI's own string
			// library, and the global Monster string.
			AIRef aiRef = PrimaryAIRef;
			return new object[] { 
				new StringReaderParam( aiRef.CreatureRef.Label, aiRef.StringLibrary ),
				new StringReaderParam( GlobalStrings.Instance.Monster, GlobalStringLibrary.Instance ) 
			};
		}
	}
	
	//------------------------------------------------------------------------
	public CreatureType CreatureTypeMask
	{
		get {
			// ORs together the CreatureType of every spawner template's CreatureRef; with no
			// spawner prefab the mask is 0.
			CreatureType result = (CreatureType) 0;
			AISpawner spawner = AISpawnerPrefab;
			if ( spawner != null )
			{
				for ( int i = 0; i < spawner.Templates.Length; i++ )
				{
					result |= spawner.Templates[i].Ref.CreatureRef.CreatureType;
				}
			}
			return result;
		}
	}

	//------------------------------------------------------------------------
	public string SuitIcon
	{
		get {
			// Returns an empty string rather than null when the AIRef or its CreatureRef is
			// missing.
			AIRef aiRef = PrimaryAIRef;
			if ( aiRef != null )
			{
				CreatureRef creatureRef = aiRef.CreatureRef;
				return creatureRef != null ? creatureRef.SuitIcon : string.Empty;
			}
			return string.Empty;
		}
	}

	//------------------------------------------------------------------------
	public string[] Icons
	{
		get {
			AIRef aiRef = PrimaryAIRef;
			// Elite monsters get no icon array at all.
			if ( aiRef != null && aiRef.Class == AIClassType.Elite )
			{
				return null;
			}

			AISpawner spawner = AISpawnerPrefab;
			if ( spawner == null 
				|| spawner.Templates == null )
			{
				return null;
			}
			
			// Entries line up with Templates by index; a template without a CreatureRef leaves a
			// null entry at its index.
			string[] result = new string[spawner.Templates.Length];
			for ( int i = 0; i < spawner.Templates.Length; i++ )
			{
				CreatureRef creatureRef = spawner.Templates[i].Ref.CreatureRef; 
				if ( creatureRef != null )
				{
					result[i] = creatureRef.Icon;
				}
			}
			return result;
		}
	}

	//------------------------------------------------------------------------
	public int Count
	{
		get {
			// Falls back to 0 when there is no spawner prefab or Templates array.
			AISpawner spawner = AISpawnerPrefab;
			if ( spawner != null 
				&& spawner.Templates != null )
			{
				return spawner.Count;
			}
			return 0;
		}
	}

	//------------------------------------------------------------------------
	public override bool IsSubtypeEqual( Card a_card )
	{
		// Any missing link on either card gives false; otherwise the two CreatureRef references
		// are compared by identity, not by type or label.
		MonsterCard monster = a_card as MonsterCard;
		if ( monster == null )
		{
			return false;
		}
		
		// If either AIRef isn't found, exit.
		AIRef aiRef1 = monster.PrimaryAIRef;
		if ( aiRef1 == null )
		{
			return false;
		}
		
		CreatureRef creatureRef1 = aiRef1.CreatureRef;
		if ( creatureRef1 == null )
		{
			return false;
		}
		
		AIRef aiRef2 = PrimaryAIRef;
		if ( aiRef2 == null )
		{
			return false;
		}
		
		CreatureRef creatureRef2 = aiRef2.CreatureRef;
		if ( creatureRef2 == null )
		{
			return false;
		}
		
		// Check if the two references match.
		return ( creatureRef1 == creatureRef2 );
	}

	//------------------------------------------------------------------------
	public bool ContainsCreatureType( CreatureType a_creatureType )
	{
		CreatureType creatureTypeMask = CreatureTypeMask;
		// Same rule as the companion check: any overlapping bit matches, and a zero query matches
		// only a zero mask.
		return ( ( creatureTypeMask & a_creatureType ) != 0 ) || ( ( creatureTypeMask == (CreatureType) 0 ) && ( a_creatureType == (CreatureType) 0 ) );
	}

	//------------------------------------------------------------------------
	public override void Validate( UnityEngine.Object a_context, System.Action< UnityEngine.Object, string > a_failCallback = null )
	{
		base.Validate( a_context, a_failCallback );

		// Fails when exactly one of the two art fields is empty. Without a callback, nothing is
		// reported.
		if ( string.IsNullOrEmpty( CardArt ) != string.IsNullOrEmpty( BrimstoneCardArt ) )
		{
			string message = "MonsterCard has either face art and no brimstone face art or vice versa; needs to have both or neither.";
			if ( a_failCallback != null )
			{
				a_failCallback( a_context, message );
			}
		}
	}
} // MonsterCard
