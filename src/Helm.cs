using System;
using UnityEngine;

/// <summary>
/// The helm the player wears, made from the prefab that its HelmRef names. Its model differs by
/// gender and is loaded on demand.
/// </summary>
public class Helm : Equipment
{
	/// <summary>
	/// The worn helm in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public HelmRef Prefab;
		public EquipmentCard Card;
	}

	[SerializeField]
	[AssetBundleLink(typeof(Model))]
	private string m_maleModel;

	[SerializeField]
	[AssetBundleLink(typeof(Model))]
	private string m_femaleModel;

	/// <summary>
	/// Loads the model prefab (a GameObject holding a Model) for the given gender.
	/// </summary>
	public AssetBundleLoadAssetOperation LoadModelPrefabAsync(PlayerGender a_gender)
	{
		switch (a_gender)
		{
			case PlayerGender.Male:
				return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_maleModel);
			case PlayerGender.Female:
				return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_femaleModel);
			default:
				throw new ArgumentOutOfRangeException("a_gender", a_gender, null);
		}
	}
}
