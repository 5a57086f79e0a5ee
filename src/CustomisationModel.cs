/*
 * Drives the character model on a customisation screen. It loads the gender's asset set, the
 * default armour and the animator controller, then applies customisation values (origin head, hair
 * style, sigil, colour, hair colour, warpaint) to the model and its attachments. There are two
 * init paths: the InitAsync coroutine waits for each asset, while Init loads synchronously.
 * Refresh is the main update path. SetEthnicity (or IsDirty) must set the dirty flag before
 * Refresh rebuilds the head, skin and eyes, and every other category is applied only when
 * CustomisationValues reports a change. Hair colour and warpaint indices are cached so the hair
 * occlusion pass can reuse them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomisationModel : AnimatedProp
{
	/// <summary>
	/// Animator trigger names passed to PlayAnimation; of these, the class itself only fires
	/// Anim_CustomizationIdle.
	/// </summary>
	public static readonly string Anim_CustomizationIdle = "CustomizationIdle";
	public static readonly string Anim_CustomizationHood = "CustomizationHoodReveal";
	public static readonly string Anim_CustomisationHoodRevealIdle = "CustomisationHoodRevealIdle";
	public static readonly string Anim_CustomisationTurn = "CustomisationTurn";
	public static readonly string Anim_CustomisationTurnIdle = "CustomisationTurnIdle";

	/// <summary>
	/// Used only by LoadEquipment, and only when inventory data was supplied at init.
	/// </summary>
	[SerializeField] private Inventory m_inventory;
	[SerializeField] private CustomisedModelHeadMover m_headMover;

	private PlayerGender m_gender;
	private CustomisationValues m_currentValues;
	private Model m_originHeadModel;
	/// <summary>
	/// The prefab-attach array of the last applied style set, kept so the next style change can
	/// deactivate those instances.
	/// </summary>
	private Model.PrefabAttach[] m_StyleModel;
	/// <summary>
	/// One Model per attach node found for the default armour; stays null until LoadArmour
	/// finishes, so readers check for null.
	/// </summary>
	private List<Model> m_armorAttachModels;
	/// <summary>
	/// Head instances per ethnicity, so switching back to an origin reactivates its head instead of
	/// creating another.
	/// </summary>
	private Dictionary<PlayerEthnicity, Model> m_loadedHeads;
	private Armour m_defaultArmour;
	/// <summary>
	/// The last armour attachment created; sigil updates are applied to it alone.
	/// </summary>
	private Model m_armorModel;
	private PlayerGenderSet m_currentGenderSet;
	private PlayerEthnicitySet m_currentEthnicitySet;
	private PlayerColourSet m_currentColourSet;
	private PlayerStyleSet m_currentStyleSet;
	/// <summary>
	/// Hair colour and warpaint indices cached by UpdateHairColour and UpdateWarpaint for
	/// UpdateHairOcclusion.
	/// </summary>
	private int m_hairColour;
	private int m_warpaint;
	private int m_warpaintColour;
	private bool m_isDirty;
	/// <summary>
	/// Set at the end of LoadArmour so a repeated init does not attach the default armour a second
	/// time.
	/// </summary>
	private bool m_armourLoaded;
	private Inventory.Data m_inventoryData;
	/// <summary>
	/// Set by AttachModel; FadeHood fades and hides this instance.
	/// </summary>
	private Model m_attachedModel;

	public PlayerGender Gender => m_gender;
	/// <summary>
	/// Reads the Origin slot of the current values and casts the stored int back to the enum.
	/// </summary>
	public PlayerEthnicity Ethnicity => (PlayerEthnicity)m_currentValues.GetValue(CustomisationCard.CustomisationType.Origin);
	public CustomisationValues CurrentValues => m_currentValues;
	public PlayerGenderSet CurrentGenderSet => m_currentGenderSet;
	public PlayerEthnicitySet CurrentEthnicitySet => m_currentEthnicitySet;

	/// <summary>
	/// Write-only; setting it true makes the next Refresh rebuild the head, armour skin and eye
	/// materials.
	/// </summary>
	public bool IsDirty { set { m_isDirty = value; } }

	/// <summary>
	/// Coroutine variant of Init: it sets up the same state but yields until the gender set, armour
	/// and animator controller have loaded.
	/// </summary>
	public IEnumerator InitAsync(PlayerGender a_gender, PlayerEthnicity a_origin, Armour a_defaultArmour, Inventory.Data a_inventoryData = null)
	{
		m_gender = a_gender;
		m_inventoryData = a_inventoryData;

		m_currentValues = new CustomisationValues();
		// Fills the value slots from gender and origin but does not load an ethnicity set, so
		// SetEthnicity still has to run before a dirty Refresh.
		m_currentValues.SetDefaults((int)a_gender, (int)a_origin);

		m_defaultArmour = a_defaultArmour;

		m_loadedHeads = new Dictionary<PlayerEthnicity, Model>();

		yield return StartCoroutine(InitModelAsync());
	}

	private IEnumerator InitModelAsync()
	{
		// The loader is stepped by hand: each yielded value is forwarded until MoveNext returns
		// false, and only then is the asset read with GetAsset.
		var genderSetOperator = Player.Instance.Customisation.LoadGenderSetAsync(m_gender);
		while(genderSetOperator.MoveNext())
		{
			yield return genderSetOperator.Current;
		}

		var result = genderSetOperator.GetAsset<GameObject>();
		m_currentGenderSet = result.GetComponent<PlayerGenderSet>();

		// Without inventory data the default armour is shown; with it, LoadEquipment builds the
		// equipment through the Inventory component instead.
		if (m_inventoryData == null && !m_armourLoaded)
		{
			yield return StartCoroutine(LoadArmour(m_gender, m_defaultArmour));
		}

		// If the model has no Animator, controller loading is skipped, but the idle trigger is
		// still sent through the AnimatorProxy.
		Animator animator = Model.Animator;
		if (animator != null)
		{
			var controllerOperator = m_currentGenderSet.LoadCustomisationAnimatorControllerAsync();
			while(controllerOperator.MoveNext())
			{
				yield return controllerOperator.Current;
			}

			animator.runtimeAnimatorController = controllerOperator.GetAsset<RuntimeAnimatorController>();
		}

		PlayAnimation(Anim_CustomizationIdle);
	}

	/// <summary>
	/// Synchronous variant of InitAsync with the same state setup.
	/// </summary>
	public void Init(PlayerGender a_gender, PlayerEthnicity a_origin, Armour a_defaultArmour, Inventory.Data a_inventoryData = null)
	{
		m_gender = a_gender;
		m_inventoryData = a_inventoryData;

		m_currentValues = new CustomisationValues();
		m_currentValues.SetDefaults((int)a_gender, (int)a_origin);

		m_defaultArmour = a_defaultArmour;

		m_loadedHeads = new Dictionary<PlayerEthnicity, Model>();

		InitModel();
	}

	/// <summary>
	/// Showing re-triggers the idle animation and, once Refresh has loaded a style set, reapplies
	/// the hair occlusion.
	/// </summary>
	public void Show(bool show)
	{
		Model.gameObject.SetActive(show);

		if (show)
		{
			PlayAnimation(Anim_CustomizationIdle);

			if (m_currentStyleSet != null)
			{
				UpdateHairOcclusion(CurrentEthnicitySet, m_currentStyleSet);
			}
		}
	}

	public void PlayAnimation(string a_animationName)
	{
		Model.AnimatorProxy.Trigger(a_animationName);
	}

	public void ToggleHeadMover(bool a_enable)
	{
		if (m_headMover != null)
		{
			// Passing a null animator disables the mover; nothing happens when no mover is
			// assigned.
			m_headMover.SetAnimator(a_enable ? Model.Animator : null);
		}
	}

	private void InitModel()
	{
		// Loads synchronously, but the armour coroutine started below is not awaited, so
		// m_armorAttachModels can still be null after this returns.
		m_currentGenderSet = Player.Instance.Customisation.LoadGenderSet(m_gender);

		if (m_inventoryData == null && !m_armourLoaded)
		{
			StartCoroutine(LoadArmour(m_gender, m_defaultArmour));
		}

		Animator animator = Model.Animator;
		if (animator != null)
		{
			animator.runtimeAnimatorController = m_currentGenderSet.LoadCustomisationAnimatorController();
		}

		PlayAnimation(Anim_CustomizationIdle);
	}

	/// <summary>
	/// ModelAttach is a comma-separated list of node names. For example, "a,b" with both nodes
	/// found creates two instances of the same armour prefab, one per node. Names with no matching
	/// node are skipped, and m_armorModel ends up as the last instance created.
	/// </summary>
	private IEnumerator LoadArmour(PlayerGender a_gender, Armour a_defaultArmour)
	{
		var asset = a_defaultArmour.LoadModelPrefabAsync(a_gender);
		while(asset.MoveNext())
		{
			yield return asset.Current; 
		}

		GameObject result = asset.GetAsset<GameObject>();

		Model armourPrefab = result.GetComponent<Model>();

		// The list is created even when the prefab has no Model component, leaving it empty; the
		// loaded flag is set either way.
		m_armorAttachModels = new List<Model>();
		if (armourPrefab != null)
		{
			string[] attach = a_defaultArmour.ModelAttach.Split(',');
			foreach (string node in attach)
			{
				Transform parent = Model.FindAttachNode(node);
				if (parent)
				{
					Model attachment =
						Model.Create(armourPrefab,
						parent,
						this);

					m_armorAttachModels.Add(attachment);

					m_armorModel = attachment;
				}
			}
		}

		m_armourLoaded = true;
	}

	/// <summary>
	/// SetValue reports whether the origin changed. force reloads the ethnicity set even when the
	/// value is unchanged, such as the origin already stored by SetDefaults. The change is only
	/// flagged here; Refresh applies it.
	/// </summary>
	public void SetEthnicity(PlayerEthnicity a_ethnicity, bool force = false)
	{
		bool ethnicityChanged = m_currentValues.SetValue(CustomisationCard.CustomisationType.Origin, (int)a_ethnicity);
		if (ethnicityChanged || force)
		{
			m_currentEthnicitySet = m_currentGenderSet.LoadEthnicitySet(a_ethnicity);
			m_isDirty = true;
		}
	}

	public void LoadEquipment()
	{
		// The order is init with the data, then armour, then helm; nothing is built without both
		// the data and an Inventory component.
		if (m_inventoryData != null && m_inventory != null)
		{
			m_inventory.Init(m_inventoryData);
			m_inventory.CreateArmour();
			m_inventory.CreateHelm();
		}
	}

	public void HideHood()
    {
		if(m_attachedModel != null)
		{
			StartCoroutine(FadeHood());
		}
    }

	/// <summary>
	/// Enables FADEOUT_ON on each hood renderer's material; Renderer.material gives that renderer
	/// its own copy. It then ramps _FadeoutStrength from 0 to 1 over 0.3 seconds: 0.15 s after the
	/// start t is 0.5. After the frame that writes 1, it disables the renderers.
	/// </summary>
	private IEnumerator FadeHood()
	{
		var materialList = new List<Material>();

		var _skinnedMeshes = m_attachedModel.SkinnedAttachments;
		for (int x = 0; x < _skinnedMeshes.Length; ++x)
		{
			var mesh = _skinnedMeshes[x];
			var mat = mesh.GetComponent<SkinnedMeshRenderer>().material;
			mat.EnableKeyword("FADEOUT_ON");
			materialList.Add(mat);
        }

		float startTime = Time.time;
		float fadeTime = 0.3f;
		float t = 0;

		while (t < 1)
		{
			// Clamp01 ensures the last value written is exactly 1, which also ends the loop.
			t = Mathf.Clamp01((Time.time - startTime) / fadeTime);

			for (int i = 0; i < materialList.Count; ++i)
				materialList[i].SetFloat("_FadeoutStrength", t);

			yield return null;
		}

		var skinnedMeshes = m_attachedModel.SkinnedAttachments;
		for (int i = 0; i < skinnedMeshes.Length; ++i)
		{
			var mesh = skinnedMeshes[i];
			mesh.GetComponent<SkinnedMeshRenderer>().enabled = false;
		}

		yield break;
	}

    public void Refresh(CustomisationValues a_values)
	{
		if (m_isDirty)
		{
			m_currentValues.MarkAsDirty();

			if (m_originHeadModel != null)
			{
				// The previous head is hidden before the new origin's head is chosen; cached heads
				// are only deactivated, never destroyed.
				m_originHeadModel.gameObject.SetActive(false);
			}

			Model originHeadModel = null;
			// On a cache miss the head is created under the model root and cached. If the
			// ethnicity set has no head prefab, m_originHeadModel becomes null and the skin and
			// occlusion steps skip it.
			if (!m_loadedHeads.TryGetValue(Ethnicity, out originHeadModel))
			{
				if (m_currentEthnicitySet.HeadModelPrefab != null)
				{
					originHeadModel =
						Model.Create(
							m_currentEthnicitySet.HeadModelPrefab,
							Model.transform,
							this);
					m_loadedHeads[Ethnicity] = originHeadModel;
				}
			}
			else
			{
				originHeadModel.gameObject.SetActive(true);
			}

			m_originHeadModel = originHeadModel;

			PlayerSkinReplacement originSkinReplacement = m_originHeadModel != null ? m_originHeadModel.GetComponentInChildren<PlayerSkinReplacement>() : null;
			if (originSkinReplacement != null)
			{
				originSkinReplacement.ApplySkinReplacement();
			}

			// Each armour attachment takes the ethnicity's skin material, and any skin replacement
			// is applied with the armour's own PlayerSkin.
			if (m_armorAttachModels != null)
			{
				foreach (Model armourAttachment in m_armorAttachModels)
				{
					foreach (SkinnedAttachment skinnedAttachment in armourAttachment.SkinnedAttachments)
					{
						PlayerSkinMaterial playerSkinMaterial = skinnedAttachment.GetComponentInChildren<PlayerSkinMaterial>();
						if (playerSkinMaterial != null)
						{
							playerSkinMaterial.Apply(m_currentEthnicitySet.SkinMaterial);
						}

						PlayerSkinReplacement skinReplacement = skinnedAttachment.GetComponentInChildren<PlayerSkinReplacement>();
						if (skinReplacement != null)
						{
							PlayerSkin skin = armourAttachment.GetComponentInChildren<PlayerSkin>();
							skinReplacement.Apply(skin);
						}
					}
				}
			}

			if (m_currentEthnicitySet.EyeMaterial != null)
			{
				// Every node named "eyes" gets the shared eye material; each is expected to carry
				// a Renderer.
				Transform[] eyeAttachments = Model.FindMultiAttachNode("eyes");
				foreach (Transform eyeAttachment in eyeAttachments)
				{
					Renderer eyeMaterial = eyeAttachment.GetComponent<Renderer>();
					eyeMaterial.sharedMaterial = m_currentEthnicitySet.EyeMaterial;
				}
			}

			m_isDirty = false;
		}

		// SetValue copies the Style slot from a_values and reports whether it changed; every later
		// category uses the same pattern.
		bool style = m_currentValues.SetValue(CustomisationCard.CustomisationType.Style, a_values);
		if (style)
		{
			var oldHairStyle = m_currentStyleSet;
			m_currentStyleSet = CurrentGenderSet.LoadStyleSet(m_currentValues.GetValue(CustomisationCard.CustomisationType.Style));
			// Compares set references, so when the reloaded set is the same object the existing
			// instances stay active and no skin is cleared.
			bool styleChanged = oldHairStyle != m_currentStyleSet;

			// The previous style's instances are deactivated, and their skin replacements are
			// cleared from the root model's PlayerSkin.
			if (m_StyleModel != null)
			{
				if (styleChanged)
				{
					for (int index = 0; index < m_StyleModel.Length; index++)
					{
						Model.PrefabAttach attach = m_StyleModel[index];

						if (attach.Instance != null)
						{
							attach.Instance.gameObject.SetActive(false);

							Model model = attach.Instance.GetComponent<Model>();
							if (model != null)
							{
								foreach (SkinnedAttachment child in model.SkinnedAttachments)
								{
									PlayerSkinReplacement skin = child.GetComponent<PlayerSkinReplacement>();
									if (skin != null)
									{
										PlayerSkin playerSkin = Model.gameObject.GetComponent<PlayerSkin>();
										skin.Clear(playerSkin);
									}
								}
							}
						}
					}
				}
			}


			if (m_currentStyleSet != null)
			{
				PlayerSkin playerSkin = Model.gameObject.GetComponent<PlayerSkin>();

				// Starts from the helm skin group's renderers, appends the renderers of every
				// newly created style instance, and writes the array back below.
				List<Renderer> rendererList = new List<Renderer>(playerSkin.HelmSkinGroup.Renderers);

				foreach (Model.PrefabAttach prefabAttach in m_currentStyleSet.m_playerStyles)
				{
					if (prefabAttach.m_prefab != null)
					{
						if (prefabAttach.Instance == null)
						{
							// The helm skin group's parent, when set, takes priority over the
							// style's own attach node.
							Transform parent = playerSkin.HelmSkinGroup.Parent != null ? playerSkin.HelmSkinGroup.Parent : Model.FindAttachNode(prefabAttach.m_attachTo);
							prefabAttach.Instance = ObjectUtils.Instantiate(prefabAttach.m_prefab, parent, false);

							Model model = prefabAttach.Instance.GetComponent<Model>();
							if (model != null)
							{
								// Style prefabs that are Models are bound to this prop. Plain
								// prefabs with a DynamicBone instead get only the model's
								// colliders whose m_layer equals the prefab's m_dynamicBoneLayer.
								model.Init(this);
								rendererList.AddRange(prefabAttach.Instance.GetComponentsInChildren<Renderer>());
							}
							else
							{
								var dynamicBone = prefabAttach.Instance.GetComponent<DynamicBone>();
								if (dynamicBone)
								{
									var colliders = Model.gameObject.GetComponentsInChildren<DynamicBoneCollider>();
									dynamicBone.m_Colliders =
										colliders.Where(c => {
											return c.m_layer == prefabAttach.m_dynamicBoneLayer;
										}).ToList();
								}
								rendererList.AddRange(prefabAttach.Instance.GetComponentsInChildren<Renderer>());
							}
						}
						else if (styleChanged)
						{
							prefabAttach.Instance.gameObject.SetActive(true);

							Model model = prefabAttach.Instance.GetComponent<Model>();
							if (model != null)
							{
								foreach (SkinnedAttachment child in model.SkinnedAttachments)
								{
									PlayerSkinReplacement skin = child.GetComponent<PlayerSkinReplacement>();
									if (skin != null)
									{
										skin.ApplySkinReplacement();
									}
								}
							}
						}
					}
				}

				playerSkin.HelmSkinGroup.Renderers = rendererList.ToArray();

				// Remembered so the next style change can deactivate these instances.
				m_StyleModel = m_currentStyleSet.m_playerStyles;
			}
		}

		bool sigil = m_currentValues.SetValue(CustomisationCard.CustomisationType.Sigil, a_values);
		if (sigil)
		{
			UpdateSigil();
		}

		bool colour = m_currentValues.SetValue(CustomisationCard.CustomisationType.Colour, a_values);
		if (colour)
		{
			UpdateColour(m_currentValues.GetValue(CustomisationCard.CustomisationType.Colour));
		}

		bool hairColour = m_currentValues.SetValue(CustomisationCard.CustomisationType.HairColour, a_values);
		if (hairColour)
		{
			UpdateHairColour(m_currentValues.GetValue(CustomisationCard.CustomisationType.HairColour));
		}

		bool warpaint = m_currentValues.SetValue(CustomisationCard.CustomisationType.Warpaint, a_values);
		// Both SetValue calls run before the check, so both slots are stored even when the first
		// reports a change.
		bool warpaintColour = m_currentValues.SetValue(CustomisationCard.CustomisationType.WarpaintColour, a_values);
		if (warpaint || warpaintColour)
		{
			UpdateWarpaint(m_currentValues.GetValue(CustomisationCard.CustomisationType.Warpaint), m_currentValues.GetValue(CustomisationCard.CustomisationType.WarpaintColour));
		}

		// Occlusion is reapplied after every Refresh, after the hair colour and warpaint values
		// above have been cached.
		if (m_currentStyleSet != null)
		{
			UpdateHairOcclusion(CurrentEthnicitySet, m_currentStyleSet);
		}
	}

	private void UpdateSigil()
	{
		// Only the last armour attachment created gets the accessories update and the custom
		// sigil.
		if (m_armorModel != null)
		{
			m_armorModel.UpdateAccessories(this);

			ModelAttachmentSigil sigil = m_armorModel.GetComponentInChildren<ModelAttachmentSigil>();
			if(sigil != null)
			{
				sigil.SetCustomSigil(this, m_currentValues.GetValue(CustomisationCard.CustomisationType.Sigil));
			}
		}
	}

	private void UpdateHairOcclusion(PlayerEthnicitySet a_playerEthnicity, PlayerStyleSet a_playerStyle)
	{
		if (m_originHeadModel != null)
		{
			foreach (SkinnedAttachment skinnedAttachment in m_originHeadModel.SkinnedAttachments)
			{
				PlayerHairOcclusion hairOcclusion = skinnedAttachment.GetComponent<PlayerHairOcclusion>();
				if (hairOcclusion != null)
				{
					// A style with m_hasColour takes stubble colour from the cached hair colour
					// index; otherwise the bald stubble colour is used.
					Color stubbleColour = a_playerStyle.m_hasColour ? Player.Instance.Customisation.GetHairColourForIndex(m_hairColour).StubbleColour : Player.Instance.Customisation.GetBaldStubbleColour();
					PlayerWarpaintSet.WarpaintSetData warpaintSetData = Player.Instance.Customisation.GetWarpaintForIndex(m_warpaint);

					hairOcclusion.Apply(a_playerStyle.m_hairBlendMask, a_playerStyle.m_hairStubbleMask, warpaintSetData.WarpaintMask, m_warpaintColour, a_playerStyle.m_hairStubbleAmount, stubbleColour);
				}
			}
		}
	}

	/// <summary>
	/// Creates a copy of the model under the model root; the most recent copy is the one HideHood
	/// fades.
	/// </summary>
	public void AttachModel(Model a_model)
	{
		if (a_model != null)
		{
			m_attachedModel = Model.Create(a_model, Model.transform, this);
		};
	}

	public void AttachSkinnedMesh(SkinnedAttachment a_skinnedAttachment)
	{
		Transform parent = Model.Animator.transform;

		// Parented under the animator's transform, renamed to the source name, and its bones
		// remapped to that skeleton.
		SkinnedAttachment skinnedAttachment = ObjectUtils.Instantiate<SkinnedAttachment>(a_skinnedAttachment, parent, false);
		skinnedAttachment.name = a_skinnedAttachment.name;
		skinnedAttachment.RemapBones(parent);
	}

	/// <summary>
	/// Loads the colour set, then applies it to every PlayerColourTexture on the armour attachments
	/// and to the first one found in the model hierarchy.
	/// </summary>
	public void UpdateColour(int a_colour)
	{
		m_currentColourSet = m_currentGenderSet.LoadColourSet(a_colour);

		if (m_armorAttachModels != null)
		{
			foreach (Model armourAttachment in m_armorAttachModels)
			{

				foreach (SkinnedAttachment skinnedAttachment in armourAttachment.SkinnedAttachments)
				{
					PlayerColourTexture[] colourTextures = skinnedAttachment.GetComponentsInChildren<PlayerColourTexture>();
					if (colourTextures != null)
					{
						foreach (PlayerColourTexture colourTexture in colourTextures)
						{
							UpdateFromSet(m_currentColourSet, colourTexture);
						}
					}
				}
			}
		}

		PlayerColourTexture modelColour = Model.GetComponentInChildren<PlayerColourTexture>();
		if (modelColour != null)
		{
			UpdateFromSet(m_currentColourSet, modelColour);
		}
	}
	public void UpdateHairColour(int a_hairColour)
	{
		// Applies the index to every PlayerHairColour under the model and caches it for the
		// occlusion pass, which this method does not run itself.
		PlayerHairColour[] hairColours = Model.GetComponentsInChildren<PlayerHairColour>();

		foreach (PlayerHairColour hairColour in hairColours)
		{
			hairColour.Apply(a_hairColour);
		}

		m_hairColour = a_hairColour;
	}

	/// <summary>
	/// Caches both indices and reapplies occlusion at once when a style set is loaded.
	/// </summary>
	public void UpdateWarpaint(int a_warpaint, int a_warpaintColour)
	{
		m_warpaint = a_warpaint;
		m_warpaintColour = a_warpaintColour;

		if (m_currentStyleSet != null)
		{
			UpdateHairOcclusion(m_currentEthnicitySet, m_currentStyleSet);
		}
	}

	/// <summary>
	/// Picks the material matching the texture's skin type; a type not listed here leaves the
	/// texture unchanged.
	/// </summary>
	private void UpdateFromSet(PlayerColourSet a_colourSet, PlayerColourTexture a_colour)
	{
		switch (a_colour.MaterialType)
		{
			case PlayerColourSet.ColourSkinType.Armor:
				a_colour.Apply(a_colourSet.ArmorMaterial);
				break;

			case PlayerColourSet.ColourSkinType.Arms:
				a_colour.Apply(a_colourSet.ArmMaterial);
				break;

			case PlayerColourSet.ColourSkinType.Model:
				a_colour.Apply(a_colourSet.ModelMaterial);
				break;

			case PlayerColourSet.ColourSkinType.Cape:
				a_colour.Apply(a_colourSet.CapeMaterial);
				break;
		}
	}
}
