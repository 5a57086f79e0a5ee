/*
 * Owns one male and one female CustomisationModel and shows only one of them at a time as the
 * current model. Init starts a coroutine that waits for the player's customisation cache,
 * initialises both models with the default armour and hides them. It then optionally attaches
 * hoods, applies the stored ethnicity and gender, raises OnInitialised and, a frame later, starts
 * the opening animation. InitStartScreenModel is another path that initialises only the stored
 * gender's model with saved armour and inventory. UpdateModels applies a CustomisationValues set:
 * it switches gender, applies the ethnicity and refreshes the current model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomisedModelDisplay : MonoBehaviour
{
	[SerializeField]
	private Transform m_characterContainer;

	[SerializeField]
	private Armour m_defaultArmour;

	[SerializeField]
	private CustomisationModel m_maleModel;

	[SerializeField]
	private CustomisationModel m_femaleModel;

	[SerializeField]
	LightIntensityTween[] m_characterLights;

	[SerializeField]
	[Header("Initial Flow")]
	Model m_femaleHood;

	[SerializeField]
	Model m_maleHood;

	// Cache our current model
	private CustomisationModel m_currentModel;

	/// <summary>
	/// True when the profile has no ethnicity set; this attaches hoods and chooses the hood-reveal
	/// idle animations.
	/// </summary>
	private bool m_foolDisguise = false;

	/// <summary>
	/// Event lets us know that our models have been initialised.
	/// </summary>
	public event Action OnInitialised;

	public CustomisationModel CurrentModel
	{
		get
		{
			return m_currentModel;
		}
	}

	public LightIntensityTween[] CharacterLights
	{
		get
		{
			return m_characterLights;
		}
	}

	public bool FoolDisguise
	{
		get
		{
			return m_foolDisguise;
		}
	}

	/// <summary>
	/// Picks the model for the target gender. With 3 style sets, a style of 5 becomes 2. If that
	/// model is unassigned, the style is returned unchanged.
	/// </summary>
	public int ClampStyle(int a_style, PlayerGender a_targetGender)
	{
		var _model = (a_targetGender == PlayerGender.Male) ? m_maleModel : m_femaleModel;
		if (_model != null)
		{
			return Mathf.Clamp(a_style, 0, _model.CurrentGenderSet.StyleSets.Length - 1);
		}

		return a_style;
	}

	public void Init()
	{
		StartCoroutine(InitModels());
	}

	private IEnumerator InitModels()
	{
		Player.Instance.Customisation.Init();
		// The models are initialised only after the customisation cache is ready.
		yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

		m_foolDisguise = !ProfileManager.Instance.Profile.CustomisationData.EthnicitySet;

		// Both models start with a fixed ethnicity; the stored ethnicity is applied to both
		// further down.
		yield return StartCoroutine (m_maleModel.InitAsync (PlayerGender.Male, PlayerEthnicity.African, m_defaultArmour, null));
		yield return StartCoroutine (m_femaleModel.InitAsync (PlayerGender.Female, PlayerEthnicity.African, m_defaultArmour, null));
		// Both are hidden so that ShowGender reveals just the one that matches the stored gender.
		m_maleModel.Show (false);
		m_femaleModel.Show (false);

		Debug.Log("Disguise: " + m_foolDisguise);
		if (m_foolDisguise)
		{
			AttachHood();
		}

		var _gender = Player.Instance.Customisation.Gender;
		var _ethnicity = Player.Instance.Customisation.Ethnicity;

		m_maleModel.SetEthnicity(_ethnicity, true);
		m_femaleModel.SetEthnicity(_ethnicity, true);
		ShowGender(_gender);

		// events
		if (OnInitialised != null)
		{
			// Raised after a model is shown, so handlers can rely on CurrentModel.
			OnInitialised();
		}

		StartCoroutine(SetStartAnimation());
	}

	public void AttachHood()
	{
		m_femaleModel.AttachModel(m_femaleHood);
		m_maleModel.AttachModel(m_maleHood);
	}

	/// <summary>
	/// Warms assets in this order: the named gender set, its ethnicity set and style set, then the
	/// default armour prefab for the gender. Each loader is stepped with MoveNext, and its Current
	/// is yielded, so the caller waits on the same things the loader waits on.
	/// </summary>
	public IEnumerator Preload(PlayerGender a_gender, string a_genderSet, PlayerEthnicity a_ethnicity, int a_style)
	{
		var _loadGenderSet = PlayerCustomisation.LoadGenderSetFromStringAsync(a_genderSet);
		while(_loadGenderSet.MoveNext())
		{
			yield return _loadGenderSet.Current;
		}
		var _genderSetObj = _loadGenderSet.GetAsset<GameObject>();
		var _genderSetCopy = _genderSetObj.GetComponent<PlayerGenderSet>();
		var _loadEthnicitySet = _genderSetCopy.LoadEthnicitySetAsync(a_ethnicity);
		while(_loadEthnicitySet.MoveNext())
		{
			yield return _loadEthnicitySet.Current;
		}
		var _loadStyleSet = _genderSetCopy.LoadStyleSetAsync(a_style);
		while(_loadStyleSet.MoveNext())
		{
			yield return _loadStyleSet.Current;
		}
		var _loadArmourAsync = m_defaultArmour.LoadModelPrefabAsync(a_gender);
		while(_loadArmourAsync.MoveNext())
		{
			yield return _loadArmourAsync.Current;
		}
	}

	public IEnumerator InitStartScreenModel(Inventory.Data a_inventoryData)
	{
		m_foolDisguise = !ProfileManager.Instance.Profile.CustomisationData.EthnicitySet;

		m_maleModel.Show(false);
		m_femaleModel.Show(false);

		var _model = m_femaleModel;
		var _gender = Player.Instance.Customisation.Gender;
		var _ethnicity = Player.Instance.Customisation.Ethnicity;
		// The female model is used for every gender other than Male.
		if (_gender == PlayerGender.Male)
		{
			_model = m_maleModel;
		}

		var _armour = m_defaultArmour;
		// Saved armour is used only when save data exists and the player has armour; otherwise the
		// default armour is used.
		if (ProfileManager.Instance.Profile.SaveData != null
		    && Player.Instance.Customisation.Armour != null)
		{
			Debug.Log("[LOAD] Using Customisation Armour");
			_armour = Player.Instance.Customisation.Armour;
		}
		yield return StartCoroutine(_model.InitAsync(_gender, _ethnicity, _armour, a_inventoryData));
		_model.SetEthnicity(_ethnicity, true);

		// Load in equipment
		_model.LoadEquipment();

		var _values = new CustomisationValues();
		_values.SetToCurrentValues();
		_model.Refresh(_values);
		ShowGender(_gender);
	}

	public void ToggleHeadMover(bool a_enabled)
	{
		m_femaleModel.ToggleHeadMover(a_enabled);
		m_maleModel.ToggleHeadMover(a_enabled);
	}

	/// <summary>
	/// Waits one frame before playing. The disguise check picks the hood-reveal idle; otherwise the
	/// plain customisation idle is played, which is where this differs from SetStartAnimation.
	/// </summary>
	public IEnumerator SetIdleAnimation()
	{
		yield return null;
		if (m_foolDisguise)
		{
			CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomisationHoodRevealIdle);
		}
		else
		{
			CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomizationIdle);
		}
	}

	private IEnumerator SetStartAnimation()
	{
		yield return null;
		if (m_foolDisguise)
		{
			CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomisationHoodRevealIdle);
		}
		else
		{
			CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomisationTurnIdle);
		}
	}

	public void UpdateModels(CustomisationValues a_values)
	{
		PlayerGender _targetGender = (PlayerGender) a_values.GetValue (CustomisationCard.CustomisationType.Gender);
		PlayerEthnicity _ethnicity = (PlayerEthnicity) a_values.GetValue (CustomisationCard.CustomisationType.Origin);

		// Set our gender set
		SetGender (_targetGender);
		SetEthnicity (_ethnicity);

		// Refresh our current display character
		RefreshModel (a_values);
	}

	public void SetGender (PlayerGender a_gender)
	{
		// Skips work when the requested gender is already shown; ShowGender repeats this check.
		if (CurrentModel != null
			&& CurrentModel.Gender == a_gender)
		{
			return;
		}

		ShowGender(a_gender);
	}

	private void ShowGender(PlayerGender a_gender)
	{
		// The previous model is hidden only when the gender changes; the same gender returns
		// early.
		if (m_currentModel != null)
		{
			if (a_gender != m_currentModel.Gender)
			{
				m_currentModel.Show(false);
			}
			else
			{
				return;
			}
		}

		m_currentModel = (a_gender == PlayerGender.Male) ? m_maleModel : m_femaleModel;
		m_currentModel.Show(true);
	}

	public void SetEthnicity (PlayerEthnicity a_ethnicity)
	{
		// Both models are flagged dirty, but only the current one receives the ethnicity here,
		// passed with false, whereas the initialisation paths pass true.
		m_maleModel.IsDirty = true;
		m_femaleModel.IsDirty = true;

		m_currentModel.SetEthnicity(a_ethnicity, false);
	}

	public void RefreshModel (CustomisationValues a_values)
	{
		m_currentModel.Refresh(a_values);
	}

	public void SaveCustomisation ()
	{
		// Saves the current model's CurrentValues through CustomisationHelper under
		// GameState_Customisation_In.Settings.
		var gender = CurrentModel;
		CustomisationHelper.SetCustomisation(
			GameState_Customisation_In.Settings,
			gender.CurrentValues);
	}
}
