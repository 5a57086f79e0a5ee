/*
 * Holds the game's shared text links as serialized StringLink fields and exposes them through
 * read-only properties on one scene instance. Awake registers the component as Instance and
 * OnDestroy clears it, so callers reach the links through GlobalStrings.Instance while the object
 * is alive. Two helper methods turn Handedness and CardRarity values into the matching link. Its
 * StringLibrary property points at the global library singleton rather than at a component on this
 * object, unlike KeywordStringLibrary. The static Get builds a link from a key without needing an
 * instance.
 */
using UnityEngine;

public class GlobalStrings : MonoBehaviour, IStringLibraryOwner
{
	/// <summary>
	/// The only array of links and the only link field without an initializer, so its contents come
	/// entirely from serialized data.
	/// </summary>
	[SerializeField]
	private StringLink[] m_sigils;
	[SerializeField]
	private StringLink m_companion = new StringLink();
	[SerializeField]
	private StringLink m_blessing = new StringLink();
	[SerializeField]
	private StringLink m_curse = new StringLink();
	[SerializeField]
	private StringLink m_weapon = new StringLink();
	/// <summary>
	/// Item categories come as singular and plural pairs kept in separate links, so singular and
	/// plural text are looked up independently.
	/// </summary>
	[SerializeField]
	private StringLink m_weaponPlural = new StringLink();
	[SerializeField]
	private StringLink m_shield = new StringLink();
	[SerializeField]
	private StringLink m_shieldPlural = new StringLink();
	[SerializeField]
	private StringLink m_artifact = new StringLink();
	[SerializeField]
	private StringLink m_artifactPlural = new StringLink();
	[SerializeField]
	private StringLink m_armour = new StringLink();
	[SerializeField]
	private StringLink m_armourPlural = new StringLink();
	[SerializeField]
	private StringLink m_helm = new StringLink();
	[SerializeField]
	private StringLink m_helmPlural = new StringLink();
	[SerializeField]
	private StringLink m_ring = new StringLink();
	[SerializeField]
	private StringLink m_ringPlural = new StringLink();
	/// <summary>
	/// These three handedness links are what GetHandednessString returns.
	/// </summary>
	[SerializeField]
	private StringLink m_oneHanded = new StringLink();
	[SerializeField]
	private StringLink m_twoHanded = new StringLink();
	[SerializeField]
	private StringLink m_dualWield = new StringLink();
	[SerializeField]
	private StringLink m_all = new StringLink();
	[SerializeField]
	private StringLink m_token = new StringLink();
	[SerializeField]
	private StringLink m_shard = new StringLink();
	[SerializeField]
	private StringLink m_new = new StringLink();
	[SerializeField]
	private StringLink m_fame = new StringLink();
	/// <summary>
	/// KeywordStringLibrary keeps its own separate links for gold, food, health, max health and
	/// equipment, so editing these does not change keyword text.
	/// </summary>
	[SerializeField]
	private StringLink m_gold = new StringLink();
	[SerializeField]
	private StringLink m_food = new StringLink();
	[SerializeField]
	private StringLink m_life = new StringLink();
	[SerializeField]
	private StringLink m_maxLife = new StringLink();
	[SerializeField]
	private StringLink m_monster = new StringLink();
	[SerializeField]
	private StringLink m_equipment = new StringLink();
	[SerializeField]
	private StringLink m_total = new StringLink();
	[SerializeField]
	private StringLink m_top = new StringLink();
	[SerializeField]
	private StringLink m_bottom = new StringLink();
	[SerializeField]
	private StringLink m_peekTop = new StringLink();
	[SerializeField]
	private StringLink m_peekBottom = new StringLink();
	[SerializeField]
	private StringLink m_peekChoice = new StringLink();
	[SerializeField]
	private StringLink m_weaponType = new StringLink();
	[SerializeField]
	private StringLink m_special = new StringLink();
	[SerializeField]
	private StringLink m_trial = new StringLink();
	[SerializeField]
	private StringLink m_adventure = new StringLink();
	[SerializeField]
	private StringLink m_addScore = new StringLink();
	
	/// <summary>
	/// The three rarity links are what GetRarityStringLink returns for the matching CardRarity
	/// values.
	/// </summary>
	[Header("Rarity")]
	[SerializeField]
	private StringLink m_common = new StringLink();
	[SerializeField]
	private StringLink m_platinum = new StringLink();
	[SerializeField]
	private StringLink m_brimstone = new StringLink();
	
	/// <summary>
	/// Gender and origin labels have no lookup helper and are read only through their properties.
	/// </summary>
	[Header("Customisation")]
	[SerializeField]
	private StringLink m_male = new StringLink();
	[SerializeField]
	private StringLink m_female = new StringLink();
	[SerializeField]
	private StringLink m_origin_AF = new StringLink();
	[SerializeField]
	private StringLink m_origin_AS = new StringLink();
	[SerializeField]
	private StringLink m_origin_CA = new StringLink();
	[SerializeField]
	private StringLink m_origin_HI = new StringLink();
	
	/// <summary>
	/// One link per control action; the finisher link is exposed under the property name
	/// ControlProneFinisher.
	/// </summary>
	[Header("Control Actions")]
	[SerializeField]
	private StringLink m_controlUp = new StringLink();
	[SerializeField]
	private StringLink m_controlDown = new StringLink();
	[SerializeField]
	private StringLink m_controlLeft = new StringLink();
	[SerializeField]
	private StringLink m_controlRight = new StringLink();
	[SerializeField]
	private StringLink m_controlAttack = new StringLink();
	[SerializeField]
	private StringLink m_controlStun = new StringLink();
	[SerializeField]
	private StringLink m_controlWeaponAbility = new StringLink();
	[SerializeField]
	private StringLink m_controlArtifact = new StringLink();
	[SerializeField]
	private StringLink m_controlCompanion = new StringLink();
	[SerializeField]
	private StringLink m_controlCounter = new StringLink();
	[SerializeField]
	private StringLink m_controlDodge = new StringLink();
	[SerializeField]
	private StringLink m_controlFinisher = new StringLink();
	[SerializeField]
	private StringLink m_controlCameraUp = new StringLink();
	[SerializeField]
	private StringLink m_controlCameraDown = new StringLink();
	[SerializeField]
	private StringLink m_controlCameraLeft = new StringLink();
	[SerializeField]
	private StringLink m_controlCameraRight = new StringLink();
	[SerializeField]
	private StringLink m_controlRun = new StringLink();
	
	[Header("Adventures")]
	[SerializeField]
	private StringLink m_trialSuccess = new StringLink();
	[SerializeField]
	private StringLink m_trialFailure = new StringLink();

	[Header("Poison")]
	[SerializeField]
	private StringLink m_poisonStack = new StringLink();
	[SerializeField]
	private StringLink m_poisonStep = new StringLink();

	/// <summary>
	/// Static slot shared by every GlobalStrings; written in Awake and cleared in OnDestroy.
	/// </summary>
	private static GlobalStrings m_instance;
	
	/// <summary>
	/// Null before any GlobalStrings has run Awake and after the registered one is destroyed, so
	/// callers outside that window must check for null.
	/// </summary>
	public static GlobalStrings Instance
	{
		get{ return m_instance;}
	}

	/// <summary>
	/// A link to the text under a_key in the global string library.
	/// </summary>
	public static StringLink Get(string a_key)
	{
		// Static and reads no instance field, so it works even when Instance is null; each call
		// builds a fresh link from the key.
		return new StringLink(a_key);
	}
	
	/// <summary>
	/// The properties below only return their serialized field; none of them creates or alters a
	/// link.
	/// </summary>
	public StringLink Companion
	{
		get{ return m_companion;}
	}
	public StringLink Blessing
	{
		get{ return m_blessing;}
	}
	public StringLink Curse
	{
		get{ return m_curse;}
	}
	public StringLink Weapon
	{
		get{ return m_weapon;}
	}
	public StringLink WeaponPlural
	{
		get{ return m_weaponPlural;}
	}
	public StringLink Shield
	{
		get{ return m_shield;}
	}
	public StringLink ShieldPlural
	{
		get{ return m_shieldPlural;}
	}
	public StringLink Artifact
	{
		get{ return m_artifact;}
	}
	public StringLink ArtifactPlural
	{
		get{ return m_artifactPlural;}
	}
	public StringLink Armour
	{
		get{ return m_armour;}
	}
	public StringLink ArmourPlural
	{
		get{ return m_armourPlural;}
	}
	public StringLink Helm
	{
		get{ return m_helm;}
	}
	public StringLink HelmPlural
	{
		get{ return m_helmPlural;}
	}
	public StringLink Ring
	{
		get{ return m_ring;}
	}
	public StringLink RingPlural
	{
		get{ return m_ringPlural;}
	}
	public StringLink OneHanded
	{
		get{ return m_oneHanded;}
	}
	public StringLink TwoHanded
	{
		get{ return m_twoHanded;}
	}
	public StringLink DualWield
	{
		get{ return m_dualWield;}
	}
	public StringLink All
	{
		get{ return m_all;}
	}
	public StringLink New
	{
		get{ return m_new;}
	}
	public StringLink Token
	{
		get{ return m_token;}
	}
	public StringLink Shard
	{
		get{ return m_shard;}
	}

	public StringLink Fame
	{
		get{ return m_fame;}
	}
	public StringLink Gold
	{
		get{ return m_gold;}
	}
	public StringLink Food
	{
		get{ return m_food;}
	}
	
	public StringLink Life
	{
		get{ return m_life;}
	}

	public StringLink MaxLife
	{
		get{ return m_maxLife;}
	}
	
	public StringLink Monster
	{
		get{ return m_monster;}
	}

	public StringLink Equipment
	{
		get{ return m_equipment;}
	}

	public StringLink Total
	{
		get{ return m_total;}
	}
	public StringLink Top
	{
		get{ return m_top;}
	}
	public StringLink Bottom
	{
		get{ return m_bottom;}
	}
	public StringLink PeekTop
	{
		get{ return m_peekTop;}
	}
	public StringLink PeekBottom
	{
		get{ return m_peekBottom;}
	}
	public StringLink PeekChoice
	{
		get{ return m_peekChoice;}
	}
	
	public StringLink WeaponType
	{
		get{ return m_weaponType;}
	}
	public StringLink Special
	{
		get{ return m_special;}
	}
	public StringLink Trial
	{
		get{ return m_trial;}
	}
	public StringLink Adventure
	{
		get{ return m_adventure;}
	}
	public StringLink AddScore
	{
		get{ return m_addScore;}
	}

	public StringLink Common
	{
		get{ return m_common;}
	}
	public StringLink Platinum
	{
		get{ return m_platinum;}
	}
	public StringLink Brimstone
	{
		get{ return m_brimstone;}
	}
	
	public StringLink Male
	{
		get{ return m_male;}
	}
	public StringLink Female
	{
		get{ return m_female;}
	}
	
	public StringLink Origin_AF
	{
		get{ return m_origin_AF;}
	}
	public StringLink Origin_AS
	{
		get{ return m_origin_AS;}
	}
	public StringLink Origin_CA
	{
		get{ return m_origin_CA;}
	}
	public StringLink Origin_HI
	{
		get{ return m_origin_HI;}
	}
	
	/// <summary>
	/// Returns the serialized array itself, not a copy, so a write to one of its slots is seen by
	/// every caller.
	/// </summary>
	public StringLink[] Sigils
	{
		get{ return m_sigils;}
	}

	public StringLink ControlUp
	{
		get{ return m_controlUp;}
	}
	public StringLink ControlDown
	{
		get{ return m_controlDown;}
	}	
	public StringLink ControlLeft
	{
		get{ return m_controlLeft;}			
	}
	public StringLink ControlRight
	{
		get{ return m_controlRight;}
	}
	public StringLink ControlAttack
	{
		get{ return m_controlAttack;}
	}
	public StringLink ControlCameraUp
	{
		get{ return m_controlCameraUp;}
	}
	public StringLink ControlCameraDown
	{
		get{ return m_controlCameraDown;}
	}
	public StringLink ControlCameraLeft
	{
		get{ return m_controlCameraLeft;}
	}
	public StringLink ControlCameraRight
	{
		get{ return m_controlCameraRight;}
	}
	public StringLink ControlStun
	{
		get{ return m_controlStun;}
	}
	public StringLink ControlWeaponAbility
	{
		get{ return m_controlWeaponAbility;}
	}
	public StringLink ControlArtifact
	{
		get{ return m_controlArtifact;}
	}
	public StringLink ControlCompanion
	{
		get{ return m_controlCompanion;}
	}
	public StringLink ControlCounter
	{
		get{ return m_controlCounter;}
	}
	public StringLink ControlDodge
	{
		get{ return m_controlDodge;}
	}
	/// <summary>
	/// Backed by m_controlFinisher; the property and field names differ, so search for both when
	/// renaming.
	/// </summary>
	public StringLink ControlProneFinisher
	{
		get{ return m_controlFinisher;}
	}	
	public StringLink ControlRun
	{
		get{ return m_controlRun;}
	}
	
	public StringLink TrialSuccess
	{
		get{ return m_trialSuccess;}
	}
	public StringLink TrialFailure
	{
		get{ return m_trialFailure;}
	}

	public StringLink PoisonStack
	{
		get{ return m_poisonStack;}
	}
	public StringLink PoisonStep
	{
		get{ return m_poisonStep;}
	}

	private void Awake()
	{
		// Last Awake wins: if two GlobalStrings exist, the one woken most recently becomes
		// Instance.
		m_instance = this;
	}

	private void OnDestroy()
	{
		// Clears the slot only when this component is the registered one, so destroying an older
		// duplicate does not erase the newer instance.
		if(m_instance == this)
		{
			m_instance = null;
		}
	}
	
	public StringLink GetHandednessString( Handedness a_handedness )
	{
		// Maps each Handedness case to its link, e.g. Handedness.DualWielding gives DualWield; any
		// other value, such as an integer cast to the enum, throws ArgumentOutOfRangeException
		// carrying that value.
		switch( a_handedness )
		{
		default:
			throw new System.ArgumentOutOfRangeException( "a_handedness", a_handedness, null );
		case Handedness.OneHanded:
			return OneHanded;
		case Handedness.TwoHanded:
			return TwoHanded;
		case Handedness.DualWielding:
			return DualWield;
		}
	}
	
	public StringLink GetRarityStringLink( CardRarity a_rarity )
	{
		// Same pattern for rarity: CardRarity.Platinum gives Platinum, and any value outside the
		// three cases throws ArgumentOutOfRangeException.
		switch ( a_rarity )
		{
		default:
			throw new System.ArgumentOutOfRangeException( "a_rarity", a_rarity, null );
		case CardRarity.Common:
			return Common;
		case CardRarity.Platinum:
			return Platinum;
		case CardRarity.Brimstone:
			return Brimstone;
		}
	}
	
	/// <summary>
	/// Reads the GlobalStringLibrary singleton on every access, so it returns null whenever that
	/// singleton is null.
	/// </summary>
	public StringLibrary StringLibrary{ get { return GlobalStringLibrary.Instance; } }
}
