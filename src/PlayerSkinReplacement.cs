using UnityEngine;

/// <summary>
/// An attachment that replaces the skin it covers: while applied, the helm skin group of the
/// character is hidden and this attachment's own renderers show in its place.
/// </summary>
public class PlayerSkinReplacement : MonoBehaviour
{
	[SerializeField] private Renderer[] m_replacementRenderers = new Renderer[0];

	private PlayerSkin m_skin;

	/// <summary>
	/// Replaces the skin given.
	/// </summary>
	public void Apply(PlayerSkin a_skin)
	{
		m_skin = a_skin;
		ApplySkinReplacement();
	}

	/// <summary>
	/// Replaces the skin last given, else that of the character this sits on.
	/// </summary>
	public void ApplySkinReplacement()
	{
		PlayerSkin skin = m_skin != null ? m_skin : GetComponentInParent<PlayerSkin>();
		if (skin != null)
		{
			SetVisible(skin.HelmSkinGroup.Renderers, false);
		}
		SetVisible(m_replacementRenderers, true);
	}

	/// <summary>
	/// Gives the skin back.
	/// </summary>
	public void Clear(PlayerSkin a_skin)
	{
		if (a_skin != null)
		{
			SetVisible(a_skin.HelmSkinGroup.Renderers, true);
		}
		SetVisible(m_replacementRenderers, false);
		m_skin = null;
	}

	private static void SetVisible(Renderer[] a_renderers, bool a_visible)
	{
		foreach (Renderer renderer in a_renderers)
		{
			if (renderer != null)
			{
				renderer.enabled = a_visible;
			}
		}
	}
}
