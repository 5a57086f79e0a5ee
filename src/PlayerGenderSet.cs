using System;
using UnityEngine;

/// <summary>
/// Everything one gender's look is made from, as asset bundle links: an ethnicity set per
/// origin, the style and colour sets by index, and the animator controllers for each weapon
/// handedness and for the customisation scene.
/// </summary>
public class PlayerGenderSet : MonoBehaviour
{
	[Serializable]
	public class HandednessController
	{
		public Handedness Handedness;
		[AssetBundleLink(typeof(RuntimeAnimatorController), "player_animation", true)]
		public string Controller;
	}

	/// <summary>
	/// One link per PlayerEthnicity, in the enum's order.
	/// </summary>
	[SerializeField, AssetBundleLink(typeof(PlayerEthnicitySet), "player_ethnicity", true)]
	private string[] m_ethnicitySets = new string[0];

	[SerializeField, AssetBundleLink(typeof(PlayerStyleSet), "player_style", true)]
	private string[] m_styleSets = new string[0];

	[SerializeField, AssetBundleLink(typeof(PlayerColourSet), "player_colour", true)]
	private string[] m_colourSets = new string[0];

	[SerializeField]
	private HandednessController[] m_animatorControllers = new HandednessController[0];

	[SerializeField, AssetBundleLink(typeof(RuntimeAnimatorController), "player_animation", true)]
	private string m_customisationAnimatorController;

	/// <summary>
	/// The style set links, by style index.
	/// </summary>
	public string[] StyleSets
	{
		get { return m_styleSets; }
	}

	public PlayerEthnicitySet LoadEthnicitySet(PlayerEthnicity a_ethnicity)
	{
		return AssetBundleManager.Instance.LoadAsset<PlayerEthnicitySet>(m_ethnicitySets[(int)a_ethnicity]);
	}

	/// <summary>
	/// Loads the set's prefab; its PlayerEthnicitySet is on the GameObject loaded.
	/// </summary>
	public AssetBundleLoadAssetOperation LoadEthnicitySetAsync(PlayerEthnicity a_ethnicity)
	{
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_ethnicitySets[(int)a_ethnicity]);
	}

	public PlayerStyleSet LoadStyleSet(int a_style)
	{
		return AssetBundleManager.Instance.LoadAsset<PlayerStyleSet>(m_styleSets[a_style]);
	}

	public AssetBundleLoadAssetOperation LoadStyleSetAsync(int a_style)
	{
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_styleSets[a_style]);
	}

	public PlayerColourSet LoadColourSet(int a_colour)
	{
		return AssetBundleManager.Instance.LoadAsset<PlayerColourSet>(m_colourSets[a_colour]);
	}

	public AssetBundleLoadAssetOperation LoadColourSetAsync(int a_colour)
	{
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_colourSets[a_colour]);
	}

	/// <summary>
	/// The controller for the handedness, or null when the set has none for it.
	/// </summary>
	public RuntimeAnimatorController LoadAnimatorController(Handedness a_handedness)
	{
		string controller = FindController(a_handedness);
		return controller == null ? null : AssetBundleManager.Instance.LoadAsset<RuntimeAnimatorController>(controller);
	}

	public AssetBundleLoadAssetOperation LoadAnimatorControllerAsync(Handedness a_handedness)
	{
		string controller = FindController(a_handedness);
		return controller == null ? null : AssetBundleManager.Instance.LoadAssetAsync<RuntimeAnimatorController>(controller);
	}

	public RuntimeAnimatorController LoadCustomisationAnimatorController()
	{
		return AssetBundleManager.Instance.LoadAsset<RuntimeAnimatorController>(m_customisationAnimatorController);
	}

	public AssetBundleLoadAssetOperation LoadCustomisationAnimatorControllerAsync()
	{
		return AssetBundleManager.Instance.LoadAssetAsync<RuntimeAnimatorController>(m_customisationAnimatorController);
	}

	private string FindController(Handedness a_handedness)
	{
		foreach (HandednessController entry in m_animatorControllers)
		{
			if (entry.Handedness == a_handedness)
			{
				return entry.Controller;
			}
		}
		return null;
	}
}
