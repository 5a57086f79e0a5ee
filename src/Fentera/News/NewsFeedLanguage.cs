/*
 * Maps the Unity system language to a short news code through a fixed table of twelve pairs;
 * languages not in the table yield no code. The services use CanGetNewsForCurrentLanguage as a
 * gate and GetCodeForCurrentLanguage to build file names and to match TSV columns and cached
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.News
{
	// Helper methods for converting SystemLanguage for current platform into a valid code
	public static class NewsFeedLanguage
	{
		/// <summary>
		/// Lookups scan linearly and each language appears once, so order does not matter;
		/// Portuguese maps to PT-BR, the exact text compared against sheet headers and cached
		/// codes.
		/// </summary>
		static KeyValuePair< SystemLanguage, string>[] s_supportedLanguageKeyCodes = new KeyValuePair< SystemLanguage, string>[]
		{
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.English, "EN" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.French, "FR" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.German, "DE" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Spanish, "ES" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Russian, "RU" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Hungarian, "HU" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Japanese, "JA" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Korean, "KO" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Ukrainian, "UK" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Italian, "IT" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Portuguese, "PT-BR" ),
			new KeyValuePair< SystemLanguage, string>( SystemLanguage.Chinese, "ZH" )
		};

		public static bool CanGetNewsForCurrentLanguage()
		{
			SystemLanguage currentLanguage = Application.systemLanguage;

			for (int i = 0; i < s_supportedLanguageKeyCodes.Length; ++i)
			{
				if (s_supportedLanguageKeyCodes[i].Key == currentLanguage)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns string.Empty for a language missing from the table, e.g. Dutch, which
		/// CanGetNewsForCurrentLanguage also reports as unsupported.
		/// </summary>
		public static string GetCodeForCurrentLanguage()
		{
			SystemLanguage currentLanguage = Application.systemLanguage;

			for (int i = 0; i < s_supportedLanguageKeyCodes.Length; ++i)
			{
				if (s_supportedLanguageKeyCodes[i].Key == currentLanguage)
				{
					return s_supportedLanguageKeyCodes[i].Value;
				}
			}

			return string.Empty;
		}
	}
}
