/*
 * Shows a card's art in a texture widget. SetCard starts a coroutine that applies the art material
 * from the card's template, then loads the art texture from an asset bundle and shows it. Once the
 * material is set, Update zeroes the draw call's "_Fill" shader value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardInfoArt : CardInfoComponent
{
    [SerializeField]
    private UITexture m_texture = null;

    private bool m_materialIsDirty = false;

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        StartCoroutine(LoadArt(a_card));
    }

    private IEnumerator LoadArt(Card a_card)
    {
        // Needs the template to bind at least one ArtCardTemplateComponent prefab, since First
        // throws on an empty sequence.
        m_texture.material = CardManager.Instance.Templates.GetTemplate(a_card).ComponentBindings.Select(cb => cb.Prefab).OfType<ArtCardTemplateComponent>().First().TextureMaterial;
        m_materialIsDirty = true;

        var loadOp = AssetBundleManager.Instance.LoadAssetAsync<Texture>(a_card.CardArt);
        if (loadOp != null)
        {
            yield return StartCoroutine(loadOp);

            var texture = loadOp.GetAsset<Texture>();

            m_texture.mainTexture = texture;
            m_texture.enabled = true;
        }
    }

    private void Update()
    {
        // The flag is never cleared, so this runs every frame once NGUI has built the draw call's
        // dynamic material.
        if (m_materialIsDirty && m_texture.drawCall != null && m_texture.drawCall.dynamicMaterial != null && m_texture.drawCall.dynamicMaterial.HasProperty("_Fill"))
        {
            m_texture.drawCall.dynamicMaterial.SetFloat("_Fill", 0);
        }
    }
}
