using UnityEngine;

/// <summary>
/// A row of icon sprites on a card template. Set shows one sprite per icon name, in order, and
/// hides the sprites left over.
/// </summary>
public class CardIconLayout : MonoBehaviour
{
	[SerializeField]
	private UISprite[] m_icons = new UISprite[0];

	public void Set(string[] a_icons)
	{
		for (int i = 0; i < m_icons.Length; i++)
		{
			bool used = a_icons != null && i < a_icons.Length;
			if (used)
			{
				m_icons[i].spriteName = a_icons[i];
			}
			m_icons[i].gameObject.SetActive(used);
		}
	}
}
