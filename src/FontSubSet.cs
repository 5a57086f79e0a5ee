/*
 * Groups the font substitutions LanguageManager applies for one language code.
 */
using System;

[Serializable]
public class FontSubSet
{
	public string LanguageCode;

	public FontSub[] FontSubs;
}
