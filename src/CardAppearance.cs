using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The look of a card face: for each rarity, a few material variants for the normal, darkened and
/// chance (face-down) face, and the wear textures laid over a card's art. A card instance always
/// gets the same variant and wear, chosen by the seed it passes (the hash of its instance id).
/// </summary>
public class CardAppearance : ScriptableObject, IAsset
{
	[Serializable]
	public class RarityMaterials
	{
		public CardRarity Rarity = CardRarity.Common;

		public Material[] Materials = new Material[0];

		public Material[] DarkenMaterials = new Material[0];

		public Material[] ChanceMaterials = new Material[0];

		public Texture[] WearTextures = new Texture[0];
	}

	[SerializeField]
	private string m_id = default;

	[SerializeField, HideInInspector]
	private string m_assetGuid = default;

	[SerializeField]
	private List<RarityMaterials> m_rarityMaterials = new List<RarityMaterials>();

	/// <summary>
	/// Worn copies of materials, shared by every appearance: one per source material and wear
	/// texture. StaticReset drops them.
	/// </summary>
	private static Dictionary<Material, Dictionary<Texture, Material>> s_wornMaterials = new Dictionary<Material, Dictionary<Texture, Material>>();

	public string AssetId
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	public static void StaticReset()
	{
		s_wornMaterials.Clear();
	}

	public Material GetMaterial(CardRarity a_rarity, int a_seed)
	{
		RarityMaterials materials = GetRarityMaterials(a_rarity);
		return materials != null ? Pick(materials.Materials, a_seed) : null;
	}

	public Material GetDarkenMaterial(CardRarity a_rarity, int a_seed)
	{
		RarityMaterials materials = GetRarityMaterials(a_rarity);
		return materials != null ? Pick(materials.DarkenMaterials, a_seed) : null;
	}

	public Material GetChanceMaterial(CardRarity a_rarity, int a_seed)
	{
		RarityMaterials materials = GetRarityMaterials(a_rarity);
		return materials != null ? Pick(materials.ChanceMaterials, a_seed) : null;
	}

	/// <summary>
	/// A copy of a_material with one of the rarity's wear textures (picked by a_seed); the copies
	/// are shared by every card with the same material and wear. Without wear textures a_material
	/// itself is returned.
	/// </summary>
	public Material AddWear(CardRarity a_rarity, Material a_material, int a_seed)
	{
		RarityMaterials materials = GetRarityMaterials(a_rarity);
		if (a_material == null || materials == null || materials.WearTextures.Length == 0)
		{
			return a_material;
		}
		Texture wear = Pick(materials.WearTextures, a_seed);
		Dictionary<Texture, Material> worn;
		if (!s_wornMaterials.TryGetValue(a_material, out worn))
		{
			worn = new Dictionary<Texture, Material>();
			s_wornMaterials.Add(a_material, worn);
		}
		Material wornMaterial;
		if (!worn.TryGetValue(wear, out wornMaterial))
		{
			wornMaterial = new Material(a_material);
			wornMaterial.SetTexture("_WearTex", wear);
			worn.Add(wear, wornMaterial);
		}
		return wornMaterial;
	}

	/// <summary>
	/// The materials of a_rarity, else of Common; null when the appearance has neither.
	/// </summary>
	private RarityMaterials GetRarityMaterials(CardRarity a_rarity)
	{
		RarityMaterials common = null;
		for (int i = 0; i < m_rarityMaterials.Count; i++)
		{
			if (m_rarityMaterials[i].Rarity == a_rarity)
			{
				return m_rarityMaterials[i];
			}
			if (common == null && m_rarityMaterials[i].Rarity == CardRarity.Common)
			{
				common = m_rarityMaterials[i];
			}
		}
		return common;
	}

	private static T Pick<T>(T[] a_items, int a_seed) where T : class
	{
		if (a_items == null || a_items.Length == 0)
		{
			return null;
		}
		return a_items[(a_seed & 0x7fffffff) % a_items.Length];
	}
}
