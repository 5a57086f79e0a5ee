/*
 * Keeps the player's appearance sets and equipped items loaded from asset bundles so that they
 * match the profile's customisation data and the inventory. Cache stops any running rebuild and
 * starts DoCache. DoCache compares each cached key with the current value and starts async loads
 * only where they differ. It then waits on each load in turn and stores the result. A new gender
 * set nulls the ethnicity, style, colour and equipment keys, and a new weapon, armour or helm
 * clears the animator controller or model derived from it. While the component is enabled, equip
 * and unequip events start a rebuild, and WaitForCache lets callers yield until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerCustomisation : MonoBehaviour
{
	/// <summary>
	/// Asset names of the two gender sets; LoadGenderSet and LoadGenderSetAsync pick one by gender.
	/// </summary>
	[SerializeField][AssetBundleLink(typeof(PlayerGenderSet), "player_gender_female", true)] private string m_femaleGenderSet;
	[SerializeField][AssetBundleLink(typeof(PlayerGenderSet), "player_gender_male", true)] private string m_maleGenderSet;
	[SerializeField] private HairColourDefinitions m_hairColours;
	[SerializeField] private WarpaintColourDefinitions m_warpaintColours;
	[SerializeField] private PlayerWarpaintSet m_warpaintSet;
	
	/// <summary>
	/// The running DoCache, or null when no rebuild is pending; WaitForCache polls it.
	/// </summary>
	private Coroutine m_cacheCoroutine;
	/// <summary>
	/// Set false by Cache before starting DoCache and true at DoCache's end, so Cache can tell
	/// whether the run finished without yielding.
	/// </summary>
	private bool m_cacheFinished;
	
	/// <summary>
	/// Each nullable key records the value its set was loaded for; null forces the next rebuild to
	/// reload that set.
	/// </summary>
	private PlayerGender? m_gender;
	private PlayerGenderSet m_genderSet;
	
	private PlayerEthnicity? m_ethnicity;
	private PlayerEthnicitySet m_ethnicitySet;
	
	private int? m_style;
	private PlayerStyleSet m_styleSet;
	
	/// <summary>
	/// Only recorded; no asset is loaded for the sigil.
	/// </summary>
	private int? m_sigil;
	
	private int? m_colour;
	private PlayerColourSet m_colourSet;
	
	private int? m_hairColour;

	/// <summary>
	/// Each ref records which inventory prefab its cached item came from; a mismatch with the
	/// inventory triggers a reload.
	/// </summary>
	private WeaponRef m_weaponRef;
	private Weapon m_weapon;
	private ShieldRef m_shieldRef;
	private Shield m_shield;
	private ArmourRef m_armourRef;
	private Armour m_armour;
	private HelmRef m_helmRef;
	private Helm m_helm;
	private ArtifactRef m_artifactRef;
	private Artifact m_artifact;
	private List<RingRef> m_ringRefs = new List<RingRef>();
	private List<Ring> m_rings = new List<Ring>();
	private RuntimeAnimatorController m_animatorController;
	
	/// <summary>
	/// Gender-specific models of the current armour and helm, nulled whenever that item changes so
	/// they reload.
	/// </summary>
	private Model m_armourModelPrefab;
	private Model m_helmModelPrefab;

	public PlayerGenderSet GenderSet { get { return m_genderSet; } }
	public PlayerEthnicitySet EthnicitySet { get { return m_ethnicitySet; } }
	public PlayerColourSet ColourSet { get { return m_colourSet; } }
	public PlayerStyleSet StyleSet { get { return m_styleSet; } }
	
	public Weapon Weapon { get { return m_weapon; } }
	public Shield Shield { get { return m_shield; } }
	public Armour Armour { get { return m_armour; } }
	public Helm Helm { get { return m_helm; } }
	public Artifact Artifact { get { return m_artifact; } }
	public List<Ring> Rings { get { return m_rings; } }
	public RuntimeAnimatorController AnimatorController { get { return m_animatorController; } }
	
	public Model ArmourModelPrefab { get { return m_armourModelPrefab; } }
	public Model HelmModelPrefab { get { return m_helmModelPrefab; } }
	
	public int NumHairColours { get { return m_hairColours.NumColours; } }
	public int NumWarpaintColours { get { return m_warpaintColours.NumColours; } }
	
	public RuntimeAnimatorController TrapLevelAnimatorController
	{
		get
		{
			// Null until a rebuild has loaded a gender set; afterwards the one-handed controller
			// is loaded synchronously on every read.
			if (this.m_genderSet == null) return null;
			return this.m_genderSet.LoadAnimatorController(Handedness.OneHanded);
		}
	}
	
	/**
	 * pulls hair colour data
	 */
	public HairColourDefinitions.HairColourDefinition GetHairColourForIndex(int a_index)
	{
		return m_hairColours.GetColourForIndex(a_index);
	}

	public Color GetBaldStubbleColour()
	{
		return m_hairColours.BaldStubbleColour;
	}

	/**
	 * pulls warpaint data
	 */
	public PlayerWarpaintSet.WarpaintSetData GetWarpaintForIndex(int a_index)
	{
		return m_warpaintSet.GetWarpaint(a_index);
	}

	/**
	 * pulls warpaint colour data
	 */
	public WarpaintColourDefinitions.WarpaintColourDefinition GetWarpaintColourForIndex(int a_index)
	{
		return m_warpaintColours.GetColourForIndex(a_index);
	}
	
	private void OnEnable()
	{
		// Static events, so the handlers are removed in OnDisable to stop a disabled component
		// from rebuilding.
		Inventory.OnEquip += OnEquip;
		Inventory.OnUnequip += OnUnequip;
	}
	
	private void OnDisable()
	{
		Inventory.OnEquip -= OnEquip;
		Inventory.OnUnequip -= OnUnequip;
	}

	/// <summary>
	/// Init, OnBossBattleDummyEquip and the equip handlers all only start a rebuild.
	/// </summary>
	public void Init()
	{
		Cache();
	}

	/// <summary>
	/// Only nulls keys: cached assets stay in place and no rebuild starts, but the next Cache
	/// reloads all four sets.
	/// </summary>
	public void Clear()
	{
		ClearGender();
		ClearEthnicity();
		ClearStyle();
		ClearColour();
	}
	
	public PlayerGenderSet LoadGenderSet(PlayerGender a_gender)
	{
		string gender;
		
		switch (a_gender)
		{
			case PlayerGender.Female:
				gender = m_femaleGenderSet;
				break;
			case PlayerGender.Male:
				gender = m_maleGenderSet;
				break;
			default:
				// Any other enum value, such as an out-of-range int cast by Gender, throws here.
				throw new ArgumentOutOfRangeException();
		}
		
		// Synchronous and typed as PlayerGenderSet, whereas the async variants load a GameObject
		// and DoCache takes the component from it.
		return AssetBundleManager.Instance.LoadAsset<PlayerGenderSet>(gender);
	}

	public static AssetBundleLoadAssetOperation LoadGenderSetFromStringAsync(string a_genderSetName)
	{
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(a_genderSetName);
	}

	public AssetBundleLoadAssetOperation LoadGenderSetAsync(PlayerGender a_gender)
	{
		string gender;
		
		switch (a_gender)
		{
			case PlayerGender.Female:
				gender = m_femaleGenderSet;
				break;
			case PlayerGender.Male:
				gender = m_maleGenderSet;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(gender);
	}

	public void OnBossBattleDummyEquip()
	{
		Cache();
	}
	
	private void OnEquip(EquipmentCard a_card)
	{
		Cache();
	}

	private void OnUnequip(EquipmentCard a_card)
	{
		Cache();
	}
	
	public void ClearGender()
	{
		m_gender = null;
	}
	
	public void ClearEthnicity()
	{
		m_ethnicity = null;
	}
	
	public void ClearStyle()
	{
		m_style = null;
	}
	
	public void ClearColour()
	{
		m_colour = null;
	}

	public IEnumerator WaitForCache()
	{
		while (this.m_cacheCoroutine != null) yield return m_cacheCoroutine;
	}

	public PlayerGender Gender
	{
		get
		{
			// The profile stores an int and the cast has no range check; these properties re-read
			// the profile on every access.
			PlayerGender gender = (PlayerGender)ProfileManager.Instance.Profile.CustomisationData.Gender;
			return gender;
		}
	}
	
	public PlayerEthnicity Ethnicity
	{
		get
		{
			PlayerEthnicity ethnicity = (PlayerEthnicity)ProfileManager.Instance.Profile.CustomisationData.Ethnicity;
			return ethnicity;
		}
	}
	
	public int Sigil
	{
		get
		{
			int sigil = ProfileManager.Instance.Profile.CustomisationData.Sigil;
			return sigil;
		}
	}
	
	public int Style
	{
		get
		{
			int style = ProfileManager.Instance.Profile.CustomisationData.Style;
			return style;
		}
	}
	
	public int Colour
	{
		get
		{
			int colour = ProfileManager.Instance.Profile.CustomisationData.Colour;
			return colour;
		}
	}
	
	public int HairColour
	{
		get
		{
			int hairColour = ProfileManager.Instance.Profile.CustomisationData.HairColour;
			return hairColour;
		}
	}
	
	public int Warpaint
	{
		get
		{
			int warpaint = ProfileManager.Instance.Profile.CustomisationData.Warpaint;
			return warpaint;
		}
	}

	public int WarpaintColour
	{
		get
		{
			int warpaintColour = ProfileManager.Instance.Profile.CustomisationData.WarpaintColour;
			return warpaintColour;
		}
	}

	private void Cache()
	{
		if (m_cacheCoroutine != null)
		{
			// Stopping mid-way is recoverable because keys are updated only after their load
			// completes. For example, if stopped after the gender set loads but before the
			// ethnicity set, m_ethnicity is still null and the next pass reloads it.
			StopCoroutine(m_cacheCoroutine);
		}
		
		// StartCoroutine runs DoCache synchronously up to its first yield, so this flag is read
		// after the call reflects only this run.
		m_cacheFinished = false;
		Coroutine cache = StartCoroutine(DoCache());
		// A rebuild with nothing to load finishes within StartCoroutine: nothing is left to wait for.
		m_cacheCoroutine = m_cacheFinished ? null : cache;
	}

	/// <summary>
	/// Two phases: first start every load the keys call for, then wait on them one by one. This
	/// overlaps independent loads, while loads needing an earlier result start only after it
	/// arrives.
	/// </summary>
	private IEnumerator DoCache()
	{
		AssetBundleLoadAssetOperation genderSetLoad = null;
		PlayerGender newGender = Gender;
		// The first pass always loads a gender set, because m_gender starts null.
		if ((m_gender == null) || (m_gender.Value != newGender))
		{
			genderSetLoad = LoadGenderSetAsync(newGender);
		}
		
		AssetBundleLoadAssetOperation shieldLoad = null;
		AssetBundleLoadAssetOperation artifactLoad = null;
		List<RingLoad> ringLoads = null;
		// With no inventory data, cached equipment is left untouched.
		Inventory.Data inventoryData = Player.Instance.InventoryData;
		if (inventoryData != null)
		{
			ShieldRef shieldRef = (inventoryData.Shield == null) ? null : inventoryData.Shield.Prefab;
			// Shield and artifact start here, before the gender wait, since nothing else depends
			// on them.
			LoadEquipmentAsync(shieldRef, ref m_shieldRef, ref m_shield, ref shieldLoad);
			
			ArtifactRef artifactRef = (inventoryData.Artifact == null) ? null : inventoryData.Artifact.Prefab;
			LoadEquipmentAsync(artifactRef, ref m_artifactRef, ref m_artifact, ref artifactLoad);
			
			List<Ring.Data> ringsData = inventoryData.Rings;
			// Rings are rebuilt when the count changes or an equipped ring is not cached. Both lists
			// are always changed together, so index i in m_ringRefs matches index i in m_rings.
			if ((ringsData.Count != m_ringRefs.Count) || ringsData.Any(r => !m_ringRefs.Contains((r == null) ? null : r.Prefab)))
			{
				m_ringRefs.Clear();
				m_rings.Clear();

				if (ringsData.Count > 0)
				{
					ringLoads = new List<RingLoad>();
					for (int i = 0; i < ringsData.Count; ++i)
					{
						Ring.Data data = ringsData[i];
						RingRef ringRef = (data == null) ? null : data.Prefab;
						
						// Ring loads are started now and collected after the other equipment.
						AssetBundleLoadAssetOperation load = ringRef.ResolveEquipmentPrefabAsync();
						ringLoads.Add(new RingLoad { Ref = ringRef, LoadOp = load });
					}
				}
			}
		}
		
		if (genderSetLoad != null)
		{
			while (genderSetLoad.MoveNext()) yield return genderSetLoad.Current;
			
			GameObject genderSetPrefab = genderSetLoad.GetAsset<GameObject>();
			m_genderSet = genderSetPrefab.GetComponent<PlayerGenderSet>();
			m_gender = newGender;
			// Nulling these keys forces the gender-specific sets, weapon, armour and helm to reload
			// below. Reloading the weapon, armour and helm in turn resets the animator controller and
			// the armour and helm models.
			ClearGenderDependencies();
		}
		
		AssetBundleLoadAssetOperation ethnicitySetLoad = null;
		PlayerEthnicity newEthnicity = Ethnicity;
		if ((m_ethnicity == null) || (m_ethnicity.Value != newEthnicity))
		{
			ethnicitySetLoad = m_genderSet.LoadEthnicitySetAsync(newEthnicity);
		}

		AssetBundleLoadAssetOperation styleSetLoad = null;
		int newStyle = Style;
		if ((m_style == null) || (m_style.Value != newStyle))
		{
			styleSetLoad = m_genderSet.LoadStyleSetAsync(newStyle);
		}

		AssetBundleLoadAssetOperation colourSetLoad = null;
		int newColour = this.Colour;
		if ((m_colour == null) || (m_colour.Value != newColour))
		{
			colourSetLoad = m_genderSet.LoadColourSetAsync(newColour);
		}

		AssetBundleLoadAssetOperation weaponLoad = null;
		AssetBundleLoadAssetOperation armourLoad = null;
		AssetBundleLoadAssetOperation helmLoad = null;
		if (inventoryData != null)
		{
			WeaponRef weaponRef = (inventoryData.Weapon == null) ? null : inventoryData.Weapon.Prefab;
			// A true result with no load means the item was unequipped and its cached pair already
			// cleared, so its dependent asset is dropped now rather than after a load.
			if (LoadEquipmentAsync(weaponRef, ref m_weaponRef, ref m_weapon, ref weaponLoad) && (weaponLoad == null))
			{
				ClearWeaponDependencies();
			}
			
			ArmourRef armourRef = (inventoryData.Armour == null) ? null : inventoryData.Armour.Prefab;
			if (LoadEquipmentAsync(armourRef, ref m_armourRef, ref m_armour, ref armourLoad) && (armourLoad == null))
			{
				ClearArmourDependencies();
			}
			
			HelmRef helmRef = (inventoryData.Helm == null) ? null : inventoryData.Helm.Prefab;
			if (LoadEquipmentAsync(helmRef, ref m_helmRef, ref m_helm, ref helmLoad) && (helmLoad == null))
			{
				ClearHelmDependencies();
			}
		}

		AssetBundleLoadAssetOperation animatorControllerLoad = null;
		if (weaponLoad != null)
		{
			while (weaponLoad.MoveNext()) yield return weaponLoad.Current;
			
			GameObject weaponPrefab = weaponLoad.GetAsset<GameObject>();
			m_weapon = weaponPrefab.GetComponent<Weapon>();
			// The ref is stored only once the prefab is in hand; a stopped pass leaves the old
			// ref, so the next pass still sees a mismatch.
			m_weaponRef = inventoryData.Weapon.Prefab;
			
			ClearWeaponDependencies();
		}
		
		// The controller depends on the weapon's handedness and reloads only after
		// ClearWeaponDependencies or a gender change has cleared it.
		if ((m_weapon != null) && (m_animatorController == null))
		{
			animatorControllerLoad = m_genderSet.LoadAnimatorControllerAsync(m_weaponRef.Handedness);
		}
		
		AssetBundleLoadAssetOperation armourModelLoad = null;
		if (armourLoad != null)
		{
			while (armourLoad.MoveNext()) yield return armourLoad.Current;
			
			GameObject armourPrefab = armourLoad.GetAsset<GameObject>();
			m_armour = armourPrefab.GetComponent<Armour>();
			m_armourRef = inventoryData.Armour.Prefab;
			
			ClearArmourDependencies();
		}
		
		if ((m_armour != null) && (m_armourModelPrefab == null))
		{
			// The model is loaded for the new gender, which is why a gender change forces armour
			// and helm to reload.
			armourModelLoad = m_armour.LoadModelPrefabAsync(newGender);
		}

		AssetBundleLoadAssetOperation helmModelLoad = null;
		if (helmLoad != null)
		{
			while (helmLoad.MoveNext()) yield return helmLoad.Current;
			
			GameObject helmPrefab = helmLoad.GetAsset<GameObject>();
			m_helm = helmPrefab.GetComponent<Helm>();
			m_helmRef = inventoryData.Helm.Prefab;
			
			ClearHelmDependencies();
		}
		
		if ((m_helm != null) && (m_helmModelPrefab == null))
		{
			helmModelLoad = m_helm.LoadModelPrefabAsync(newGender);
		}

		if (shieldLoad != null)
		{
			while (shieldLoad.MoveNext()) yield return shieldLoad.Current;
			
			GameObject shieldPrefab = shieldLoad.GetAsset<GameObject>();
			m_shield = shieldPrefab.GetComponent<Shield>();
			m_shieldRef = inventoryData.Shield.Prefab;
		}

		if (artifactLoad != null)
		{
			while (artifactLoad.MoveNext()) yield return artifactLoad.Current;
			
			GameObject artifactPrefab = artifactLoad.GetAsset<GameObject>();
			m_artifact = artifactPrefab.GetComponent<Artifact>();
			m_artifactRef = inventoryData.Artifact.Prefab;
		}

		if (inventoryData != null)
		{
			List<Ring.Data> ringsData = inventoryData.Rings;
			// Walking backwards keeps RemoveAt from shifting entries not yet visited; entries
			// removed are refs no longer in the inventory, taken from both lists at once.
			for (int i = m_ringRefs.Count - 1; i >= 0; --i)
			{
				RingRef ringRef = m_ringRefs[i];
				if (!ringsData.Any(r => (ringRef == r.Prefab)))
				{
					m_ringRefs.RemoveAt(i);
					m_rings.RemoveAt(i);
				}
			}

			if (ringLoads != null)
			{
				// Loads are consumed from the end, so rings are appended in reverse inventory
				// order. For example, inventory [A, B] after the clear at 328 gives m_rings [B,
				// A].
				while (ringLoads.Count > 0)
				{
					RingLoad ringLoad = ringLoads.Last();
					while (ringLoad.LoadOp.MoveNext()) yield return ringLoad.LoadOp.Current;

					GameObject ringPrefab = ringLoad.LoadOp.GetAsset<GameObject>();
					m_rings.Add(ringPrefab.GetComponent<Ring>());
					m_ringRefs.Add(ringLoad.Ref);

					ringLoads.RemoveAt(ringLoads.Count - 1);
				}
			}
		}

		if (ethnicitySetLoad != null)
		{
			while (ethnicitySetLoad.MoveNext()) yield return ethnicitySetLoad.Current;
			
			GameObject ethnicitySetPrefab = ethnicitySetLoad.GetAsset<GameObject>();
			m_ethnicitySet = ethnicitySetPrefab.GetComponent<PlayerEthnicitySet>();
			m_ethnicity = newEthnicity;
		}

		if (styleSetLoad != null)
		{
			while (styleSetLoad.MoveNext()) yield return styleSetLoad.Current;

			GameObject styleSetPrefab = styleSetLoad.GetAsset<GameObject>();
			m_styleSet = styleSetPrefab.GetComponent<PlayerStyleSet>();
			m_style = newStyle;
		}

		int newSigil = Sigil;
		// The sigil key is set straight from the profile, with no wait.
		if ((m_sigil == null) || (m_sigil.Value != newSigil))
		{
			m_sigil = newSigil;
		}

		if (colourSetLoad != null)
		{
			while (colourSetLoad.MoveNext()) yield return colourSetLoad.Current;

			GameObject colourSetPrefab = colourSetLoad.GetAsset<GameObject>();
			m_colourSet = colourSetPrefab.GetComponent<PlayerColourSet>();
			m_colour = newColour;
		}

		if (animatorControllerLoad != null)
		{
			while (animatorControllerLoad.MoveNext()) yield return animatorControllerLoad.Current;

			// Set only when a load ran; otherwise the existing controller, or null with no weapon,
			// stays.
			m_animatorController = animatorControllerLoad.GetAsset<RuntimeAnimatorController>();
		}

		if (armourModelLoad != null)
		{
			while (armourModelLoad.MoveNext()) yield return armourModelLoad.Current;

			GameObject armourModelPrefab = armourModelLoad.GetAsset<GameObject>();
			m_armourModelPrefab = armourModelPrefab.GetComponent<Model>();
		}

		if (helmModelLoad != null)
		{
			while (helmModelLoad.MoveNext()) yield return helmModelLoad.Current;

			GameObject helmModelPrefab = helmModelLoad.GetAsset<GameObject>();
			m_helmModelPrefab = helmModelPrefab.GetComponent<Model>();
		}
		
		// Both mark the rebuild as finished: Cache relies on the flag, WaitForCache on the null.
		m_cacheFinished = true;
		m_cacheCoroutine = null;
	}

	/// <summary>
	/// Keeps each ring's ref beside its load so both parallel lists can be appended together.
	/// </summary>
	private struct RingLoad
	{
		public RingRef Ref;
		public AssetBundleLoadAssetOperation LoadOp;
	}

	/// <summary>
	/// Returns true when the inventory ref differs from the cached one. For a non-null new ref it
	/// starts a load and leaves the cached pair for the caller to overwrite when the load ends. For
	/// a null ref it clears the pair at once and leaves a_load as passed. When the refs match it
	/// returns false and changes nothing.
	/// </summary>
	private bool LoadEquipmentAsync<RefT, T>(RefT a_ref, ref RefT a_cachedRef, ref T a_cachedEquipment, ref AssetBundleLoadAssetOperation a_load)
		where RefT : EquipmentRef where T : Equipment
	{
		if (a_cachedRef != a_ref)
		{
			if (a_ref != null)
			{
				a_load = a_ref.ResolveEquipmentPrefabAsync();
			}
			else
			{
				a_cachedRef = null;
				a_cachedEquipment = null;
			}
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Weapon, armour and helm refs are nulled so that, if equipped, they compare unequal and reload
	/// for the new gender.
	/// </summary>
	private void ClearGenderDependencies()
	{
		// The ethnicity, style and colour keys are nulled too, because those sets are loaded
		// through the gender set.
		m_ethnicity = null;
		m_style = null;
		m_colour = null;
		m_weaponRef = null;
		m_armourRef = null;
		m_helmRef = null;
	}

	private void ClearWeaponDependencies()
	{
		// The controller is chosen by the weapon's handedness, so any weapon change invalidates
		// it.
		m_animatorController = null;
	}

	private void ClearArmourDependencies()
	{
		m_armourModelPrefab = null;
	}

	private void ClearHelmDependencies()
	{
		m_helmModelPrefab = null;
	}
}
