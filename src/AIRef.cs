/*
 * Describes one AI asset: asset-bundle names for its AI prefab, intro showcase, showcase theme and
 * combat music, plus display text and boss and health-bar flags. It serves the showcase UI through
 * IShowcaseable. Loading has two phases: Preload starts asynchronous bundle loads into three
 * PrefabLoad holders, and the WaitForPreload coroutine drives them and stores the loaded
 * components, after which the Resolve methods return them. ClearPreload drops both the operations
 * and the results. Title and description switch between a fixed StringLink and a VariableString by
 * flag, and text resolves through a LocalStringLibrary on the same GameObject.
 */
using NodeCanvas.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIRef : MonoBehaviour, IStringLibraryOwner, IAsset, ISerializationCallbackReceiver, IShowcaseable, IValidatable
{
	/// <summary>
	/// Pairs an in-flight bundle operation with the object it yields. The non-generic base lets
	/// code set or clear a result without knowing its type.
	/// </summary>
	public abstract class PrefabLoad
	{
		public AssetBundleLoadAssetOperation Async;

		public abstract void SetPrefab(UnityEngine.Object a_object);

		public virtual void Clear()
		{
			this.Async = null;
		}
	}

	public class PrefabLoad<T> : AIRef.PrefabLoad where T : UnityEngine.Object
	{
		private T m_prefab;

		public T Prefab
		{
			get
			{
				return this.m_prefab;
			}
		}

		/// <summary>
		/// The as-cast stores null when the object is not a T.
		/// </summary>
		public override void SetPrefab(UnityEngine.Object a_object)
		{
			this.m_prefab = (a_object as T);
		}

		public override void Clear()
		{
			base.Clear();
			this.m_prefab = (T)((object)null);
		}
	}
	
	[SerializeField]
	[HideInInspector]
	private string m_assetId;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	[AssetBundleLink(typeof(AI), "ai_{0}", true)]
	private string m_ai;

	[SerializeField]
	private string m_id;

	[SerializeField]
	private StringLink m_name = new StringLink();

	[SerializeField]
	[IncludeParseVariables]
	[HideInInspector]
	private VariableString m_variableName = new VariableString();

	[SerializeField]
	private bool m_boss;

	[SerializeField]
	private bool m_showBossOnce;

	[SerializeField]
	private bool m_showHealthBar;

	[SerializeField]
	private bool m_combineHealthBar;

	[SerializeField]
	private bool m_skipIntro;

	[SerializeField]
	private bool m_sharedShowcase;

	[SerializeField]
	[AssetBundleLink(typeof(ShowCaseDefinition), "showcases", false)]
	private string m_intro;

	[SerializeField]
	private AIClassType m_class;

	[SerializeField]
	[AssetBundleLink(typeof(EncounterMusicConfig), "shared_music", false)]
	private string m_combatMusic;

	[SerializeField]
	private CreatureRefLink m_creatureRefLink;

	[SerializeField]
	private StringLink m_showCaseDescription = new StringLink();

	[SerializeField]
	[IncludeParseVariables]
	[HideInInspector]
	private VariableString m_variableShowcaseDescription = new VariableString();

	[SerializeField]
	[AssetBundleLink(typeof(ShowcaseTheme), "showcaseThemes", false)]
	private string m_showcaseTheme;

	[SerializeField]
	private bool m_assetVisible;

	[SerializeField]
	private bool m_useVariableName;

	[SerializeField]
	private bool m_useVariableDescription;

	/// <summary>
	/// Each holder is created once; ClearPreload resets it in place rather than replacing it.
	/// </summary>
	private PrefabLoad<AI> m_aiPrefabLoad = new PrefabLoad<AI>();

	private PrefabLoad<ShowCaseDefinition> m_introLoad = new PrefabLoad<ShowCaseDefinition>();

	private PrefabLoad<ShowcaseTheme> m_showcaseThemeLoad = new PrefabLoad<ShowcaseTheme>();

	private LocalStringLibrary m_stringLibrary;

	public string Id
	{
		get
		{
			return this.m_id;
		}
	}

	public StringLink Name
	{
		get
		{
			return this.m_name;
		}
	}

	public bool Boss
	{
		get
		{
			return this.m_boss;
		}
	}

	public bool ShowBossOnce
	{
		get
		{
			return this.m_showBossOnce;
		}
	}

	public bool ShowHealthBar
	{
		get
		{
			return this.m_showHealthBar;
		}
	}

	public bool CombineHealthBar
	{
		get
		{
			return this.m_combineHealthBar;
		}
	}

	public bool SkipIntro
	{
		get
		{
			return this.m_skipIntro;
		}
	}

	public bool SharedShowcase
	{
		get
		{
			return this.m_sharedShowcase;
		}
	}

	public AIClassType Class
	{
		get
		{
			return this.m_class;
		}
	}

	public string Music
	{
		get
		{
			return this.m_combatMusic;
		}
	}

	public VariableString VariableName
	{
		get
		{
			return this.m_variableName;
		}
	}

	public VariableString VariableDescription
	{
		get
		{
			return this.m_variableShowcaseDescription;
		}
	}

	public PrefabLoad<AI> AIPrefabAsyncLoad
	{
		get
		{
			return this.m_aiPrefabLoad;
		}
	}

	public PrefabLoad<ShowCaseDefinition> IntroAsyncLoad
	{
		get
		{
			return this.m_introLoad;
		}
	}

	public PrefabLoad<ShowcaseTheme> ShowcaseThemeAsyncLoad
	{
		get
		{
			return this.m_showcaseThemeLoad;
		}
	}

	/// <summary>
	/// Resolves the link again on every access.
	/// </summary>
	public CreatureRef CreatureRef
	{
		get
		{
			return this.m_creatureRefLink.Resolve();
		}
	}

	public void Preload()
	{
		this.StartPreload();
	}

	public void ClearPreload()
	{
		this.m_aiPrefabLoad.Clear();
		this.m_introLoad.Clear();
		this.m_showcaseThemeLoad.Clear();
	}

	/// <summary>
	/// Returns null until WaitForPreload has finished, and again after ClearPreload.
	/// </summary>
	public AI ResolveAIPrefab()
	{
		return this.m_aiPrefabLoad.Prefab;
	}

	/// <summary>
	/// Returns null whenever no intro name is set, whatever the load state.
	/// </summary>
	public ShowCaseDefinition ResolveIntro()
	{
		if (!string.IsNullOrEmpty(this.m_intro))
		{
			return this.m_introLoad.Prefab;
		}
		return null;
	}

	public ShowcaseTheme ResolveShowcaseTheme()
	{
		if (!string.IsNullOrEmpty(this.m_showcaseTheme))
		{
			return this.ShowcaseThemeAsyncLoad.Prefab;
		}
		return null;
	}

	/// <summary>
	/// The AI prefab load always starts, while the intro and theme loads start only when their
	/// names are set. The AI and intro load as GameObjects and the theme loads as a ShowcaseTheme
	/// directly.
	/// </summary>
	private void StartPreload()
	{
		this.AIPrefabAsyncLoad.Async = AssetBundleManager.Instance.LoadAssetAsync<GameObject>(this.m_ai);
		if (!string.IsNullOrEmpty(this.m_intro))
		{
			this.IntroAsyncLoad.Async = AssetBundleManager.Instance.LoadAssetAsync<GameObject>(this.m_intro);
		}
		if (!string.IsNullOrEmpty(this.m_showcaseTheme))
		{
			this.ShowcaseThemeAsyncLoad.Async = AssetBundleManager.Instance.LoadAssetAsync<ShowcaseTheme>(this.m_showcaseTheme);
		}
	}

	/// <summary>
	/// Run as a coroutine after Preload. It steps each operation with MoveNext and yields its
	/// Current, so the caller waits, then pulls the component from the loaded GameObject. The intro
	/// wait sits inside the AI branch and runs only if the AI load was started; the theme is
	/// awaited whenever a theme name is set.
	/// </summary>
	public IEnumerator WaitForPreload()
	{
		if (this.AIPrefabAsyncLoad.Async != null)
		{
			while (this.AIPrefabAsyncLoad.Async.MoveNext())
			{
				yield return this.AIPrefabAsyncLoad.Async.Current;
			}
			GameObject gameObject = this.AIPrefabAsyncLoad.Async.GetAsset<GameObject>();
			// If the loaded GameObject has no AI component, the stored prefab is null.
			this.AIPrefabAsyncLoad.SetPrefab(gameObject.GetComponent<AI>());
			if (!string.IsNullOrEmpty(this.m_intro))
			{
				while (this.IntroAsyncLoad.Async.MoveNext())
				{
					yield return this.IntroAsyncLoad.Async.Current;
				}
				gameObject = this.IntroAsyncLoad.Async.GetAsset<GameObject>();
				this.IntroAsyncLoad.SetPrefab(gameObject.GetComponent<ShowCaseDefinition>());
			}
		}
		if (!string.IsNullOrEmpty(this.m_showcaseTheme))
		{
			while (this.ShowcaseThemeAsyncLoad.Async.MoveNext())
			{
				yield return this.ShowcaseThemeAsyncLoad.Async.Current;
			}
			this.ShowcaseThemeAsyncLoad.SetPrefab(this.ShowcaseThemeAsyncLoad.Async.GetAsset<ShowcaseTheme>());
		}
		yield break;
	}

	public StringLibrary StringLibrary
	{
		get
		{
			// The lookup repeats on each access until a LocalStringLibrary is found, then the
			// cached one is returned.
			if (this.m_stringLibrary == null)
			{
				this.m_stringLibrary = base.GetComponent<LocalStringLibrary>();
			}
			return this.m_stringLibrary;
		}
	}

	public string AssetId
	{
		get
		{
			return this.m_assetId;
		}
		set
		{
			this.m_assetId = value;
		}
	}

	public string AssetGuid
	{
		get
		{
			return this.m_assetGuid;
		}
	}

	public void OnAfterDeserialize()
	{
	}

	public void OnBeforeSerialize()
	{
	}

	public string ShowcaseId
	{
		get
		{
			return this.Id;
		}
	}

	/// <summary>
	/// m_useVariableName decides whether the title comes from the variable string or the fixed
	/// link.
	/// </summary>
	public IStringLibraryReader ShowcaseTitle
	{
		get
		{
			if (this.m_useVariableName)
			{
				return this.m_variableName;
			}
			return this.m_name;
		}
	}

	public StringLibrary ShowcaseTitleStringLibrary
	{
		get
		{
			return this.StringLibrary;
		}
	}

	public IStringLibraryReader ShowcaseDescription
	{
		get
		{
			if (this.m_useVariableDescription)
			{
				return this.m_variableShowcaseDescription;
			}
			return this.m_showCaseDescription;
		}
	}

	public StringLibrary ShowcaseDescriptionStringLibrary
	{
		get
		{
			return this.StringLibrary;
		}
	}

	public ShowcaseTheme ShowcaseTheme
	{
		get
		{
			return this.ResolveShowcaseTheme();
		}
	}

	public IEnumerable<IValidatable> Validatables
	{
		get
		{
			return Enumerable.Empty<IValidatable>();
		}
	}

	/// <summary>
	/// Reports a failure only when the intro is not skipped and no LocalStringLibrary is found. The
	/// failure names this object rather than a_context.
	/// </summary>
	public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
	{
		if (!this.SkipIntro && this.StringLibrary == null)
		{
			string arg = "AIRef has no reference to a StringLibrary";
			a_failCallback(this, arg);
		}
	}
}
