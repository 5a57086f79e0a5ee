/*
 * Loads a card's art into a texture widget when LoadArt is called. The coroutine first applies the
 * art material from the card's template, then sets and enables the texture once the asset bundle
 * load finishes. If no load operation is returned, the widget keeps its previous texture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardInfoLayoutArt : MonoBehaviour
{
    [SerializeField]
    private UITexture m_cardArt = null;

	
	private bool m_materialIsDirty = false;

    public void LoadArt(Card a_card)
    {
        StartCoroutine(DoLoadArt(a_card));
    }

    private System.Collections.IEnumerator DoLoadArt(Card a_card)
    {
        // First throws when the card's template binds no ArtCardTemplateComponent.
        m_cardArt.material = CardManager.Instance.Templates.GetTemplate(a_card).ComponentBindings.Select(cb => cb.Prefab).OfType<ArtCardTemplateComponent>().First().TextureMaterial;
        m_materialIsDirty = true;

        AssetBundleLoadAssetOperation loadOp = AssetBundleManager.Instance.LoadAssetAsync<Texture>(a_card.CardArt);
        if (loadOp != null)
        {
            yield return StartCoroutine(loadOp);

            Texture texture = loadOp.GetAsset<Texture>();

            m_cardArt.mainTexture = texture;
            m_cardArt.enabled = true;
        }
    }
	
	private void Update()
	{
		// Because the flag is never cleared, this zeroes "_Fill" every frame once the draw call
		// has a dynamic material.
		if (m_materialIsDirty && m_cardArt.drawCall != null && m_cardArt.drawCall.dynamicMaterial != null && m_cardArt.drawCall.dynamicMaterial.HasProperty("_Fill"))
		{
			m_cardArt.drawCall.dynamicMaterial.SetFloat("_Fill", 0);
		}
	}
}
