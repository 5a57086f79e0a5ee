using UnityEngine;

/// <summary>
/// A prop of the world intro, placed hidden: it registers with the intro, which makes it visible
/// when the intro is set up and removes it when the intro is cleaned up.
/// </summary>
public class IntroItem : MonoBehaviour
{
	private void Start()
	{
		if (Intro.Instance != null)
		{
			Intro.Instance.RegisterIntroItem(this);
		}
	}

	private void OnDestroy()
	{
		if (Intro.Instance != null)
		{
			Intro.Instance.DeRegisterIntroItem(this);
		}
	}

	public void SetVisible(bool a_visible)
	{
		foreach (Renderer itemRenderer in GetComponentsInChildren<Renderer>(true))
		{
			itemRenderer.enabled = a_visible;
		}
	}

	/// <summary>
	/// Takes the item out of the world.
	/// </summary>
	public void Remove()
	{
		Destroy(gameObject);
	}
}
