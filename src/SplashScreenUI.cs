/*
 * Shows a timed splash screen through a singleton and one coroutine that must be started with
 * StartCoroutine. The coroutine loads the image, sets the title, then pushes the menu, retrying
 * each frame until MenuManager accepts it. Next it plays the sting and the voice trigger, waits
 * for the show transition, and holds for a_duration seconds. Finally it hides the menu, pops it by
 * priority with the same per-frame retry, and clears IsVisible.
 */
using System.Collections;
using UnityEngine;

public class SplashScreenUI : MonoBehaviour
{
    [System.Serializable]
    public struct SplashData
    {
        [AssetBundleLinkAttribute(typeof(Texture), "challengesplash", false)]
        public string FirstTimeSplashImage;
        public string Sting;
        public StringLink Title;
    }

    #region fields
    /// <summary>
    /// Set in Awake, so the instance that woke last is the one returned.
    /// </summary>
    private static SplashScreenUI m_instance;

    [SerializeField]
    private UITexture m_texture;

    [SerializeField]
    private UILabel m_label;

    private Menu m_menu;

    private VoiceClip m_dealerVoiceClip;
    #endregion

    #region properties
    public static SplashScreenUI Instance
    {
        get { return m_instance; }
    }

    public VoiceClip DealerVoiceClip
    {
        get { return m_dealerVoiceClip; }
    }

    public bool IsVisible { get; private set; }
    #endregion

    #region Methods
    public void Awake()
    {
        m_instance = this;

        m_menu = GetComponent<Menu>();
    }

    public IEnumerator DisplaySplash(SplashData a_data, StringLibrary a_stringLibrary, float a_duration, VoiceClip a_dealerVoiceClip)
    {
        Transition transition = GetComponentInChildren<Transition>();

        // Set image
        Texture texture = AssetBundleManager.Instance.LoadAsset<Texture>(a_data.FirstTimeSplashImage);
        m_texture.mainTexture = texture;
        // The widget takes the texture's own pixel size.
        m_texture.width = texture.width;
        m_texture.height = texture.height;

        // Set label
        UIUtils.SetLabelText(m_label, a_data.Title, a_stringLibrary);

        transition.SetMenuShow(0);

        // wait until the menu can be pushed
        while (!MenuManager.Instance.Push(m_menu))
        {
            yield return null;
        }

        IsVisible = true;
        // The voice clip is stored only once the push succeeds, and it is not cleared when the
        // splash hides.
        m_dealerVoiceClip = a_dealerVoiceClip;

        UIManager.Instance.TriggerEffect(a_data.Sting);

        Voice.Instance.PostTrigger(Voice.Trigger.ChallengeSplash);

        while (transition.IsTransitioning)
        {
            yield return null;
        }

        yield return new WaitForSeconds(a_duration);

        transition.SetMenuHide();

        while (transition.IsTransitioning)
        {
            yield return null;
        }

        // Pops by this menu's priority, retrying each frame until MenuManager allows it.
        while (!MenuManager.Instance.Pop(m_menu.Priority))
        {
            yield return null;
        }

        IsVisible = false;
    }
    #endregion
}
