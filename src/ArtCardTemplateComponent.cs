/*
 * Shows a card's artwork, and an optional border, on UITextures chosen from a per-rarity Config
 * list. SetCard selects the config, picks the art reference and hands a worn material to LoadArt.
 * LoadArt runs a coroutine that loads the texture asynchronously from an asset bundle into a new
 * Material copied from that worn material. The border texture is applied directly. The art
 * reference and material are stored so that OnEnable can restart a load cut short by deactivation.
 * The component owns each material copy it creates and destroys it when it is replaced or when the
 * component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArtCardTemplateComponent : CardTemplateComponent
{
    /// <summary>
    /// One entry per rarity, searched by SetConfig. When no entry matches the requested rarity, the
    /// Common entry is used instead.
    /// </summary>
    [SerializeField]
    private List<ArtCardTemplateComponent.Config> m_configs = new List<ArtCardTemplateComponent.Config>();

    /// <summary>
    /// The selected entry. Its Texture and Border are the widgets that every other method reads or
    /// writes.
    /// </summary>
    private ArtCardTemplateComponent.Config m_config;

    /// <summary>
    /// Read from the selected config's texture when a config is chosen and used by SetCard as the
    /// base for AddWear. LoadArtRoutine moves it to the new copy when the material it points at is
    /// about to be destroyed.
    /// </summary>
    private Material m_textureMaterial;

    private Material m_borderMaterial;

    /// <summary>
    /// Reference and material of the latest LoadArt call, kept so OnEnable can retry the same load.
    /// </summary>
    private string m_cardArtRef;

    private Material m_cardArtMaterial;

    /// <summary>
    /// The latest material this component created, and the only material it ever destroys.
    /// </summary>
    private Material m_artMaterialCopy;

    /// <summary>
    /// Handle of the running load, so a newer LoadArt can stop it and an older result cannot
    /// overwrite newer art.
    /// </summary>
    private Coroutine m_loadCoroutine;

    /// <summary>
    /// False from the start of each load until its texture is shown. OnEnable uses it to tell
    /// whether a load still needs to run.
    /// </summary>
    private bool m_artHasLoaded;

    protected UITexture Texture
    {
        get
        {
            return this.m_config.Texture;
        }
    }

    public Material TextureMaterial
    {
        get
        {
            return this.m_textureMaterial;
        }
    }

    public Material BorderMaterial
    {
        get
        {
            return this.m_borderMaterial;
        }
    }

    private void Awake()
    {
        // Selecting Common here means m_config and TextureMaterial are already set before the
        // first SetCard.
        this.SetConfig(CardRarity.Common);
    }

    private void OnDestroy()
    {
        // A material made with new Material is not released together with the GameObject, so the
        // last copy is destroyed here.
        if (this.m_artMaterialCopy != null)
        {
            Destroy(this.m_artMaterialCopy);
            this.m_artMaterialCopy = null;
        }
    }

    private void OnEnable()
    {
        // Unity stops coroutines when a GameObject is deactivated. A load interrupted that way is
        // restarted here with the stored reference and material.
        if (!this.m_artHasLoaded && !string.IsNullOrEmpty(this.m_cardArtRef))
        {
            this.LoadArt(this.m_cardArtRef, this.m_cardArtMaterial);
        }
    }

    public override void SetCard(Card a_card)
    {
        // Runs first so that TextureMaterial and BorderMaterial belong to the new rarity before
        // AddWear uses them.
        this.SetConfig(a_card.Rarity);
        // The same hash is passed to AddWear for both the art and the border, so both get the same
        // per-instance value.
        int instanceID = a_card.CardData.InstanceId.GetHashCode();

        // use custom brimstone card art if specified
        string cardArt = a_card.CardArt;
        // Brimstone art is used only when the selected config is itself Brimstone. If the lookup
        // fell back to Common, the normal art stays.
        if(this.m_config.Rarity == CardRarity.Brimstone && !string.IsNullOrEmpty(a_card.BrimstoneCardArt))
        {
            cardArt = a_card.BrimstoneCardArt;
        }

        this.LoadArt(cardArt, a_card.Appearance.AddWear(a_card.Rarity, this.TextureMaterial, instanceID));
        if (this.m_config.Border != null)
        {
            // A card without a border texture has the border widget hidden rather than left
            // showing the previous card's border.
            Texture borderTexture = CardManager.Instance.Borders.GetBorderTexture(a_card);
            if (borderTexture != null)
            {
                this.SetBorder(borderTexture, a_card.Appearance.AddWear(a_card.Rarity, BorderMaterial, instanceID));
            }
            else
            {
                m_config.Border.enabled = false;
            }
        }
    }

    protected override void OnFree(Card a_card)
    {
        base.OnFree(a_card);
        // Clearing the reference stops OnEnable from reloading art for a card that has been freed.
        this.m_cardArtRef = null;
        if (this.m_config != null)
        {
            this.m_config.Texture.enabled = false;
            if (this.m_config.Border != null)
            {
                this.m_config.Border.enabled = false;
            }
        } 
    }

    private void SetConfig(CardRarity a_rarity)
    {
        // The previous config's widgets are hidden before switching, so textures from two rarities
        // are never shown together.
        if (this.m_config != null)
        {
            this.m_config.Texture.enabled = false;
            if (this.m_config.Border != null)
            {
                this.m_config.Border.enabled = false;
            }
        }
        // Example: a Platinum card with no Platinum entry gets the first entry whose rarity is
        // Common.
        this.m_config = this.m_configs.FirstOrDefault((ArtCardTemplateComponent.Config c) => c.Rarity == a_rarity);
        if (this.m_config == null)
        {
            this.m_config = this.m_configs.FirstOrDefault((ArtCardTemplateComponent.Config c) => c.Rarity == CardRarity.Common);
        }
        this.m_textureMaterial = this.m_config.Texture.material;
        if (this.m_config.Border != null)
        {
            this.m_borderMaterial = this.m_config.Border.material;
        } 
    }

    /// <summary>
    /// Starts the same asset-bundle load that LoadArtRoutine uses, so a texture can be requested
    /// before any card shows it. The operation is returned to the caller.
    /// </summary>
    public static AssetBundleLoadAssetOperation PreloadArt(string a_cardArtAssetRef)
    {
        return AssetBundleManager.Instance.LoadAssetAsync<Texture>(a_cardArtAssetRef);
    }

    public void LoadArt(string a_cardArtAssetRef, Material a_material)
    {
        // Only the newest request may assign a material, so an earlier coroutine is stopped before
        // the stored fields are overwritten.
        if (this.m_loadCoroutine != null)
        {
            base.StopCoroutine(this.m_loadCoroutine);
            this.m_loadCoroutine = null;
        }
        this.m_cardArtRef = a_cardArtAssetRef;
        this.m_cardArtMaterial = a_material;
        this.m_loadCoroutine = base.StartCoroutine(this.LoadArtRoutine());
    }

    private IEnumerator LoadArtRoutine()
    {
        this.m_artHasLoaded = false;
        // The texture stays hidden while loading. If the reference is empty or no operation is
        // returned, it stays hidden and m_artHasLoaded stays false.
        this.m_config.Texture.enabled = false;
        if (!string.IsNullOrEmpty(this.m_cardArtRef))
        {
            AssetBundleLoadAssetOperation operation = AssetBundleManager.Instance.LoadAssetAsync<Texture>(this.m_cardArtRef);
            if (operation != null)
            {
                yield return operation;
                Texture asset = operation.GetAsset<Texture>();
                // Copying keeps the texture assignment off the source material passed to LoadArt.
                Material material = new Material(this.m_cardArtMaterial);
                material.SetTexture("_MainTex", asset);
                Material previous = this.m_config.Texture.material;
                this.m_config.Texture.material = material;
                // Only this component's own earlier copy is destroyed. Any other material is left
                // alone. If TextureMaterial pointed at that copy, it is moved to the new one
                // first.
                if (previous != null && previous == this.m_artMaterialCopy)
                {
                    if (this.m_textureMaterial == previous)
                    {
                        this.m_textureMaterial = material;
                    }
                    Destroy(previous);
                }
                this.m_artMaterialCopy = material;
                this.m_config.Texture.enabled = true;
                this.m_artHasLoaded = true;
            }
        }
        yield break;
    }

    private void SetBorder(Texture m_texture, Material m_material)
    {
        m_config.Border.material = m_material;
        m_config.Border.mainTexture = m_texture;
        m_config.Border.enabled = true;
    }

    /// <summary>
    /// Inspector entry that ties a rarity to its art widget and an optional border widget. Border
    /// may be null.
    /// </summary>
    [Serializable]
    public class Config
    {
        public CardRarity Rarity;

        public UITexture Texture;

        public UITexture Border;
    }
}
