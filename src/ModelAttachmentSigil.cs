using UnityEngine;

/// <summary>
/// The sigil painted on an armour part: one of the sigil textures, chosen by the player.
/// </summary>
public class ModelAttachmentSigil : MonoBehaviour
{
	private const string k_sigilProperty = "_SigilTex";

	[SerializeField] private Renderer m_renderer;
	[SerializeField] private Texture[] m_sigils = new Texture[0];

	/// <summary>
	/// Paints the sigil of that index (clamped to those there are) on the owner's armour.
	/// </summary>
	public void SetCustomSigil(CustomisationModel a_owner, int a_sigil)
	{
		if (m_sigils.Length == 0)
		{
			return;
		}

		Renderer sigilRenderer = m_renderer != null ? m_renderer : GetComponent<Renderer>();
		sigilRenderer.material.SetTexture(k_sigilProperty, m_sigils[Mathf.Clamp(a_sigil, 0, m_sigils.Length - 1)]);
	}
}
