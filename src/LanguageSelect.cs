/*
 * Lets the player cycle through languages with left and right navigation or with two buttons. Each
 * time the object starts or is enabled, a coroutine waits for the asset bundle manager and
 * rebuilds the list of language codes from the loaded localization bundle. Next and Prev step
 * through that list with wraparound, set LanguageManager's current language and play a click
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LanguageSelect : MonoBehaviour
{
	[SerializeField]
	private UISelectable m_selectable;

	[SerializeField]
	private UIButton m_leftButton;

	[SerializeField]
	private UIButton m_rightButton;

	/// <summary>
	/// The serialized list stays in use until a bundle lookup returns asset names; after that the
	/// list is replaced with the codes found.
	/// </summary>
	[SerializeField]
	private string[] m_languageCodes;

	void Awake()
	{
		m_selectable.OnNavigateEvent += Navigate;
		m_leftButton.onClick.Add(new EventDelegate(Prev));
		m_rightButton.onClick.Add(new EventDelegate(Next));
	}

	void Start()
	{
		StartCoroutine(EnumerateLanguages());
	}

	void OnEnable()
	{
		StartCoroutine(EnumerateLanguages());
	}

	private IEnumerator EnumerateLanguages()
	{
		string localizationName = "localization";
		while (AssetBundleManager.Instance == null)
			yield return null;
		string[] names = null;
		if (names == null || names.Length == 0)
		{
			string error;
			LoadedAssetBundle localization = AssetBundleManager.Instance.GetLoadedAssetBundle(localizationName, out error);
			if (localization != null && string.IsNullOrEmpty(error))
				names = localization.m_AssetBundle.GetAllAssetNames();
		}
		if (names != null)
		{
			List<string> localizationNames = new List<string>(names.Length);
			for (int i = 0; i < names.Length; ++i)
			{
				string prefixPath = "assets/prefabs/localization/";
				string assetName = names[i].ToLower();
				// Only prefabs directly named under the localization folder count; for example
				// "assets/prefabs/localization/fr.prefab" becomes the code "fr".
				if (assetName.StartsWith(prefixPath) && assetName.EndsWith(".prefab"))
				{
					localizationNames.Add(assetName.Substring(prefixPath.Length).Replace(".prefab", string.Empty));
				}
			}

			m_languageCodes = localizationNames.ToArray();
		}
	}

	private int GetLanguageIndex()
	{
		for (int i = 0; i < m_languageCodes.Length; ++i)
		{
			if (m_languageCodes[i] == LanguageManager.Instance.CurrentLanguage)
				return i;
		}

		// Returns -1 when the current language is not in the list, and Next then wraps to index 0.
		return -1;
	}

	/// <summary>
	/// Only Left and Right change the language; any other input button is ignored.
	/// </summary>
	private void Navigate(InputButton a_inputButton)
	{
		switch (a_inputButton)
		{
			case InputButton.Left:
				Prev();
				break;
			case InputButton.Right:
				Next();
				break;
		}
	}

	private void Next()
	{
		if (m_languageCodes != null && m_languageCodes.Length > 0)
		{
			int languageIndex = GetLanguageIndex();
			int nextLanguage = (languageIndex + 1) % m_languageCodes.Length;
			LanguageManager.Instance.CurrentLanguage = m_languageCodes[nextLanguage];
			UIManager.Instance.TriggerEffect("pause_item_click");
		}
	}

	private void Prev()
	{
		if (m_languageCodes != null && m_languageCodes.Length > 0)
		{
			int languageIndex = GetLanguageIndex();
			// Length is added before subtracting so the operand never goes negative; with 3 codes
			// and index 0, (0+3-1)%3 = 2 selects the last code.
			int prevLanguage = (languageIndex + m_languageCodes.Length - 1) % m_languageCodes.Length;
			LanguageManager.Instance.CurrentLanguage = m_languageCodes[prevLanguage];
			UIManager.Instance.TriggerEffect("pause_item_click");
		}
	}
}
