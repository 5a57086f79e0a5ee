/*
 * Tracks the current language code and converts between Unity system languages, TextLanguage
 * values, language codes and CultureInfo. Setting CurrentLanguage to a new code stops any running
 * SetSubs coroutine and starts a new one. That coroutine waits for AssetBundleManager, loads the
 * fonts in the matching FontSubSet and installs them as replacements on the proxy fonts with the
 * same keys. After the swap, or when none is needed, it asks the UI2D hierarchy to update anchors
 * and notifies the registered ILanguageObservers. The observer list is static, so observers can
 * register before any LanguageManager exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fentera.Settings.Models;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// Searched in order by SetSubs; index 0 is the fallback for codes with no entry of their own
	/// and counts as already applied at start, since m_currentSubSet begins at 0.
	/// </summary>
	[SerializeField]
	private List<FontSubSet> m_fontSubSets = new List<FontSubSet>();
	
	[SerializeField]
	private List<FontProxy> m_proxyFonts = new List<FontProxy>();

	private static LanguageManager m_instance;
	private string m_currentLanguage;
	/// <summary>
	/// Index of the set last applied; changes only after every font of a new set has loaded.
	/// </summary>
	private int m_currentSubSet;
	/// <summary>
	/// Kept so a newer language change can stop this coroutine before starting its own.
	/// </summary>
	private Coroutine m_changeFontSubstitutionsRoutine;
	
	/// <summary>
	/// Static and writable; Awake copies it into m_currentLanguage, so changing it matters only
	/// before Awake.
	/// </summary>
	public static string DefaultLanguage = "en";

	public const string c_chinese = "zh";
	public const string c_japanese = "ja";
	
	/// <summary>
	/// List.Add does no duplicate check, so an observer added twice is notified twice per change;
	/// Remove takes out one occurrence.
	/// </summary>
	private static List<ILanguageObserver> m_languageObservers = new List<ILanguageObserver>();

	public static LanguageManager Instance
	{
		get{ return m_instance; }
	}
	
	public CultureInfo CurrentCultureInfo
	{
		// Derived on each read; e.g. "pt-br" gives pt-BR and an unknown code gives en-US.
		get{ return LanguageCodeToCultureInfo( m_currentLanguage ); }
	}
	
	public string CurrentLanguage
	{
		get
		{
			return m_currentLanguage;
		}
		
		set
		{
			// Assigning the current code again does nothing: no font reload and no observer
			// notification.
			if ( m_currentLanguage != value )
			{
				m_currentLanguage = value;
				if ( m_changeFontSubstitutionsRoutine != null )
				{
					// Stopping the older routine keeps a load for a previous language from
					// finishing later and overwriting the newer fonts.
					StopCoroutine( m_changeFontSubstitutionsRoutine );
				}
				m_changeFontSubstitutionsRoutine = StartCoroutine( SetSubs( m_currentLanguage ) );
			}
		}
	}
	
	public static TextLanguage SystemLanguageToTextLanguage( SystemLanguage a_systemLanguage )
	{
		// Portuguese maps to PortugueseBrazil and both Chinese values to ChineseSimplified; any
		// other language, ChineseTraditional included, becomes English, and SpanishLatinAmerica is
		// never produced.
		switch ( a_systemLanguage )
		{
		default:
			return TextLanguage.English;
		case SystemLanguage.English:
			return TextLanguage.English;
		case SystemLanguage.French:
			return TextLanguage.French;
		case SystemLanguage.German:
			return TextLanguage.German;
		case SystemLanguage.Italian:
			return TextLanguage.Italian;
		case SystemLanguage.Japanese:
			return TextLanguage.Japanese;
		case SystemLanguage.Korean:
			return TextLanguage.Korean;
		case SystemLanguage.Polish:
			return TextLanguage.Polish;
		case SystemLanguage.Portuguese:
			return TextLanguage.PortugueseBrazil;
		case SystemLanguage.Russian:
			return TextLanguage.Russian;
		case SystemLanguage.Spanish:
			return TextLanguage.Spanish;
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
			return TextLanguage.ChineseSimplified;
		}
	}

	public static string TextLanguageToCode( TextLanguage a_systemLanguage )
	{
		// English and unlisted values give "en"; the codes match those LanguageCodeToTextLanguage
		// accepts, so the two round-trip.
		switch ( a_systemLanguage )
		{
		default:
			return "en";
		case TextLanguage.French:
			return "fr";
		case TextLanguage.German:
			return "de";
		case TextLanguage.Spanish:
			return "es";
		case TextLanguage.Russian:
			return "ru";
		case TextLanguage.Japanese:
			return "ja";
		case TextLanguage.Korean:
			return "ko";
		case TextLanguage.Italian:
			return "it";
		case TextLanguage.PortugueseBrazil:
			return "pt-br";
		case TextLanguage.ChineseSimplified:
			return "zh";
		case TextLanguage.Polish:
			return "pl";
		case TextLanguage.SpanishLatinAmerica:
			return "es-lat";
		}
	}

	public static TextLanguage LanguageCodeToTextLanguage( string a_languageCode )
	{
		// Matching is exact and case-sensitive, so "FR" or null fall to English.
		switch ( a_languageCode )
		{
		default:
			return TextLanguage.English;
		case "fr":
			return TextLanguage.French;
		case "de":
			return TextLanguage.German;
		case "es":
			return TextLanguage.Spanish;
		case "ru":
			return TextLanguage.Russian;
		case "ja":
			return TextLanguage.Japanese;
		case "ko":
			return TextLanguage.Korean;
		case "it":
			return TextLanguage.Italian;
		case "pt-br":
			return TextLanguage.PortugueseBrazil;
		case "zh":
			return TextLanguage.ChineseSimplified;
		case "pl":
			return TextLanguage.Polish;
		case "es-lat":
			return TextLanguage.SpanishLatinAmerica;
		}
	}

	public static CultureInfo LanguageCodeToCultureInfo( string a_languageCode )
	{
		switch ( a_languageCode )
		{
		default:
			return CultureInfo.GetCultureInfo( "en-US" );
		case "fr":
			return CultureInfo.GetCultureInfo( "fr-FR" );
		case "de":
			return CultureInfo.GetCultureInfo( "de-DE" );
		case "es":
			return CultureInfo.GetCultureInfo( "es-ES" );
		case "ru":
			return CultureInfo.GetCultureInfo( "ru-RU" );
		case "ja":
			return CultureInfo.GetCultureInfo( "ja-JP" );
		case "ko":
			return CultureInfo.GetCultureInfo( "ko-KR" );
		case "it":
			return CultureInfo.GetCultureInfo( "it-IT" );
		case "pt-br":
			return CultureInfo.GetCultureInfo( "pt-BR" );
		case "zh":
			return CultureInfo.GetCultureInfo( "zh-CN" );
		case "pl":
			return CultureInfo.GetCultureInfo( "pl-PL" );
		// "es-lat" shares the es-ES culture with "es", so number and date formatting are the same
		// for both.
		case "es-lat":
			return CultureInfo.GetCultureInfo( "es-ES" );
		}
	}
	
	private void Awake()
	{
		m_instance = this;
		// Sets the field directly rather than through CurrentLanguage, so no font coroutine runs
		// at startup.
		m_currentLanguage = DefaultLanguage;
	}
	
	private void OnDestroy()
	{
		if ( m_instance == this )
		{
			m_instance = null;
		}
	}
	
	public static void Add( ILanguageObserver a_observer )
	{
		m_languageObservers.Add( a_observer );
	}
	
	public static void Remove( ILanguageObserver a_observer )
	{
		m_languageObservers.Remove( a_observer );
	}
	
	private IEnumerator SetSubs(string a_languageCode)
	{
		// Starts at 0 so a code with no FontSubSet falls back to the first set; e.g. going from
		// the set at index 2 to an unlisted code applies set 0.
		var subSetIndex = 0;
		for (var i = 0; i < m_fontSubSets.Count; i++)
		{
			var fontSubSet = m_fontSubSets[i];
			if(fontSubSet.LanguageCode == a_languageCode)
			{
				subSetIndex = i;
				break;
			}
		}

		// With an empty m_fontSubSets both indices are 0, so the list is never indexed.
		if (subSetIndex != m_currentSubSet)
		{
			var fontSubSet = m_fontSubSets[subSetIndex];

			// Keyed by FontRef so a font shared by several substitutions is loaded once per call.
			var fontCache = new Dictionary<string, UIFont>();
			
			while (AssetBundleManager.Instance == null || !AssetBundleManager.Instance.IsInitialized())
			{
				// Spinlock because we may call this before the ABM is initialized
				yield return null;
			}

			var abm = AssetBundleManager.Instance;
			var subs = fontSubSet.FontSubs;

			for (var j = 0; j < subs.Length; j++)
			{
				var sub = subs[j];
				if (!fontCache.ContainsKey(sub.FontRef))
				{
					var loadCommand = abm.LoadAssetAsync<GameObject>(sub.FontRef);
					// A null load command ends the coroutine here: proxies keep their old fonts,
					// m_currentSubSet stays unchanged, and neither the broadcast nor the observers
					// run.
					if (loadCommand == null)
					{
						yield break;
					}
					// Steps the load enumerator by hand and yields each of its values, so this
					// coroutine waits across frames for the load.
					while (loadCommand.MoveNext())
					{
						yield return loadCommand.Current;
					}
					var font = loadCommand.GetAsset<UIFont>();
					fontCache.Add(sub.FontRef, font);
				}
			}

			subs = fontSubSet.FontSubs;
			for (var k = 0; k < subs.Length; k++)
			{
				var sub = subs[k];
				// Substitutions whose Key has no proxy are skipped; the cache lookup below cannot
				// miss because the loop above loaded every FontRef in this set.
				var fontProxy = m_proxyFonts.FirstOrDefault(a_p => a_p.Key == sub.Key);
				if (fontProxy != null)
				{
					fontProxy.Font.replacement = fontCache[sub.FontRef];
					fontProxy.Font.replacement.material.shader = NGUIShader.Find(fontProxy.Font.replacement.material.shader.name);
				}
			}

			m_currentSubSet = subSetIndex;
		}

		if (UI2D.Instance != null)
		{
			// Runs even when the font set did not change; DontRequireReceiver keeps objects
			// without an UpdateAnchors method from raising errors.
			UI2D.Instance.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
		}

		// Observers receive m_currentLanguage, the code the setter stored before starting this
		// coroutine.
		for (int i = 0; i < m_languageObservers.Count; i++)
		{
			m_languageObservers[i].OnLanguageChanged(m_currentLanguage);
		}
	}
}
