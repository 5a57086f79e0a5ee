/*
 * Serializable key paired with FontRef, which LanguageManager loads as an asset.
 */
using System;

[Serializable]
public class FontSub
{
	public string Key;

	[AssetBundleLink(typeof(UIFont), "shared_ui")]
	public string FontRef;
}
