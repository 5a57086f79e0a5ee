using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;

/// <summary>
/// Component that controls the displaying of the world introduction.
/// </summary>
public class Intro : MonoBehaviour, ITransition
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes and
    /// after it is destroyed. If two exist, the last to wake wins.
    /// </summary>
    private static Intro m_instance;

    #region Inspector Variables
    /// <summary>
    /// The model for the quad that displays the sunset image.
    /// </summary>
    [SerializeField]
    private Model m_sunsetQuadPrefab = null;
    [SerializeField]
    private float m_sunsetLerpTime = 30;
    [SerializeField]
    private float m_dofLerpTime = 10;
    [ColorUsage(true, true, 0f, 10f, 0.125f, 3f)]
    [SerializeField]
    private Color m_sunsetStartColour = Color.clear;
    [ColorUsage(true, true, 0f, 10f, 0.125f, 3f)]
    [SerializeField]
    private Color m_sunsetEndColour = Color.clear;
    [SerializeField]
    private float m_initialVoiceDelay = 7.0f;

    [SerializeField]
    private CardContainer m_introductionCardStartContainer = null;
    [SerializeField]
    private DealSequenceCardContainerController m_cardController = null;
    #endregion

    #region Member Variables
    /// <summary>
    /// List of items that controls the visibility of the intro.
    /// </summary>
    private List<IntroItem> m_introItems = new List<IntroItem>();
    /// <summary>
    /// A link to the depth of field component.
    /// </summary>
    private DepthOfField m_dofComponent;
    /// <summary>
    /// The renderer for the quad that displays the sunset image.
    /// </summary>
    private Renderer m_sunsetQuad;
    /// <summary>
    /// The property block for the sunset quad.
    /// </summary>
    private MaterialPropertyBlock m_propertyBlock;
    #endregion

    /// <summary>
    /// Gets the singleton instance
    /// </summary>
    public static Intro Instance
    {
        get { return m_instance; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Registers an intro item
    /// </summary>
    /// <param name="a_item">Item to register</param>
    public void RegisterIntroItem(IntroItem a_item)
    {
        // Registering the same item twice is ignored, so each item is shown and removed once.
        if (!m_introItems.Contains(a_item))
        {
            m_introItems.Add(a_item);
        }
    }
    /// <summary>
    /// Deregisters an intro item
    /// </summary>
    /// <param name="a_item">Item to deregister</param>
    public void DeRegisterIntroItem(IntroItem a_item)
    {
        m_introItems.Remove(a_item);
    }

    /// <summary>
    /// Called by the controller to set up the initial values for the descriptions.
    /// </summary>
    public void Setup()
    {
        // Setup must run before Play. It fetches the depth of field component that Play checks,
        // and it creates the sunset quad and property block that FadeSun writes to.
        SetupDoF();
        if (CaravanLantern.Instance != null)
        {
            CaravanLantern.Instance.ToIntro(0f);
        }
        m_sunsetQuad = Instantiate(m_sunsetQuadPrefab).GetComponentInChildren<Renderer>();
        m_propertyBlock = new MaterialPropertyBlock();
        // The start colour is applied now so the quad shows it before FadeSun's first frame.
        m_propertyBlock.SetColor("_EmissionColor", m_sunsetStartColour);
        m_sunsetQuad.SetPropertyBlock(m_propertyBlock);
        foreach (IntroItem item in m_introItems)
        {
            item.SetVisible(true);
        }
    }

    /// <summary>
    /// Hurries the intro's final stages along
    /// </summary>
    public void SkipIntro()
    {
        GameObject introCam = UI3D.Instance.UICamera.gameObject;
        m_dofComponent = introCam.GetComponent<DepthOfField>();
        if (m_dofComponent != null)
        {
            m_dofComponent.enabled = false;
        }
        if (m_sunsetQuad != null)
        {
            Destroy(m_sunsetQuad.gameObject);
        }

        CardCamera.Instance.Add(CardCamera.Instance.MapCamera, 0.0f, 5.0f);
    }

    /// <summary>
    /// Coroutine to play the intro.
    /// </summary>
    /// <returns>The length of time to wait until the next part of the intro.</returns>
    public IEnumerator Play()
    {
        UIManager.Instance.TriggerEffect("intro_start");

        Dealer.Instance.PlayAnimation(Dealer.Animation.Intro);

        StartCoroutine(TriggerVoice());

        CardCamera cam = CardCamera.Instance;
        GenericAnimatedCamera introCam = cam.IntroCamera;
        cam.Add(introCam, 0.0f);

        // Attract, fades and voice run alongside the camera move. Play only waits for the camera,
        // so these can outlast it.
        StartCoroutine(StartAttract());

        StartCoroutine(FadeSun());
        if (m_dofComponent != null)
        {
            StartCoroutine(FadeDoF());
        }

        // The camera receives this component as its transition, so it is never skipped and may
        // always proceed.
        yield return StartCoroutine(introCam.Play(this));

        cam.Remove(introCam, 0.0f);
        cam.Add(CardCamera.Instance.MapCamera, 0.0f, 5.0f);

        if (CaravanLantern.Instance != null)
        {
            CaravanLantern.Instance.ToDefault(3f);
        }
    }

    /// <summary>
    /// Co-routine that plays the intro voice.
    /// </summary>
    /// <returns>Coroutine helper</returns>
    private IEnumerator TriggerVoice()
    {
        yield return new WaitForSeconds(m_initialVoiceDelay);

        Voice.Instance.PostTrigger(Voice.Trigger.Intro);
    }
    /// <summary>
    /// Lerps the DoF at the end
    /// </summary>
    private IEnumerator FadeDoF()
    {
        float timer = 0;
        float time = m_dofLerpTime;
        float value;
        // The far blur goes from 27 to 0 over m_dofLerpTime. With 10 seconds, after 5 seconds
        // farRadius is 13.5. The first frame drops from the 35 set in SetupDoF. If the time is
        // zero or less, the blur is disabled at once.
        while (timer < time)
        {
            timer += Time.deltaTime;
            value = Mathf.Lerp(27, 0, timer / time);
            m_dofComponent.blur.farRadius = value;
            yield return null;
        }
        m_dofComponent.enabled = false;
    }

    /// <summary>
    /// Fades the sunset quad to be the correct colour
    /// </summary>
    private IEnumerator FadeSun()
    {
        float timer = 0;
        float time = m_sunsetLerpTime;
        Color value;
        while (timer < time && m_sunsetQuad != null)
        {
            timer += Time.deltaTime;
            // Color.Lerp clamps past 1, so an overshooting last frame still gives the end colour.
            // With 30 seconds, the colour is halfway at 15 seconds. If the time is zero or less,
            // the quad is destroyed without a fade.
            value = Color.Lerp(m_sunsetStartColour, m_sunsetEndColour, timer / time);
            m_propertyBlock.SetColor("_EmissionColor", value);
            m_sunsetQuad.SetPropertyBlock(m_propertyBlock);
            yield return null;
        }
        if (m_sunsetQuad != null)
        {
            Destroy(m_sunsetQuad.gameObject);
        }
    }

    /// <summary>
    /// Sets up the depth of field component on the UI camera
    /// </summary>
    private void SetupDoF()
    {
        GameObject introCam = UI3D.Instance.UICamera.gameObject;
        m_dofComponent = introCam.GetComponent<DepthOfField>();
        if (m_dofComponent != null)
        {
            m_dofComponent.enabled = true;
            m_dofComponent.blur.farRadius = 35;
            m_dofComponent.blur.nearRadius = 0;
            m_dofComponent.settings.quality = DepthOfField.QualityPreset.Medium;
        }
    }

    #region Dealing Cards

    /// <summary>
    /// Moves the introduction cards to their position - from the trailer
    /// </summary>
    public void TrailerStartAttract()
    {
        // Move cards to their final position
        CardBatchDeal.Data cardData = new CardBatchDeal.Data
        {
            Cards = new List<Card>(m_cardController.Container.Cards),
            ToContainer = m_introductionCardStartContainer,
            MaxTotalDuration = 0,
            AccelerationRate = 0.98f,
            Direction = CardBatchDeal.Direction.BackToFront,
            OnDealAction = c => m_cardController.RemoveCard(c),
            Callback = CleanUpTrailerIntroCards,
            Interval = 0,
            Duration = 0,
        };

        // This also stops Play's fades, voice and any running StartAttract on this component, so
        // they do not deal alongside the trailer deal.
        StopAllCoroutines();
        // Zero durations move every card at once. The callback then destroys them and starts a
        // fresh deal.
        Card.Discard(cardData);
    }

    /// <summary>
    /// Cleans up the introduction cards 
    /// </summary>
    private void CleanUpTrailerIntroCards(CardBatchDeal.Data a_data)
    {
        CleanUpIntroductionCards(a_data);

        StartCoroutine(DoTrailerStartAttract());
    }

    /// <summary>
    /// Coroutine to run the trailer start attract.
    /// </summary>
    private IEnumerator DoTrailerStartAttract()
    {
        // The container layout must be a LimitCardContainerLayout, or layout is null and the next
        // line throws.
        LimitCardContainerLayout layout = m_cardController.Container.Layout as LimitCardContainerLayout;
        int limit = layout.Limit;

        List<ChallengeCard> challengePrefabs = ChallengeManager.Instance.ChallengeCardPrefabs.ToList();

        // Prefabs beyond the limit are shown as fake cards. For example, 12 prefabs with a limit
        // of 8 give 4 fake cards. With fewer prefabs than the limit, there are none.
        int numFakeCards = Mathf.Max(0, challengePrefabs.Count - limit);
        layout.LayoutModel.SetFakeCardCount(numFakeCards, m_cardController.Container.Cards);

        // The total counts every prefab, including those never created as real cards.
        m_cardController.TotalCards = challengePrefabs.Count;
        m_cardController.CardParticleWorld.RespawnAllParticles();

        List<Card> cardsToDeal = new List<Card>();

        for (int i = 0; i < challengePrefabs.Count && i < limit; ++i)
        {
            Card card = Card.Create(challengePrefabs[i], m_introductionCardStartContainer, true);
            cardsToDeal.Add(card);
        }

        m_cardController.AnimateToEnd();

        while (cardsToDeal.Count > 0)
        {
            Card card = cardsToDeal[0];
            Card.Deal(new Card.DealData
                {
                    Card = card,
                    Arrange = false,
                    ToContainer = m_cardController.Container,
                });

            yield return new WaitForSeconds(0.5f);
            // A card leaves the list only after its wait, so 8 cards take about 4 seconds to deal.
            cardsToDeal.RemoveAt(0);
        }

        // Loops are added only after every real card has been dealt.
        m_cardController.AddLoops();
    }

    /// <summary>
    /// Cleans up the introduction cards 
    /// </summary>
    private void CleanUpIntroductionCards(CardBatchDeal.Data a_data)
    {
        // This always takes index 0 and relies on RemoveCard shrinking Cards. Otherwise the loop
        // never ends.
        while (m_introductionCardStartContainer.Cards.Count > 0)
        {
            Card card = m_introductionCardStartContainer.Cards[0];
            m_introductionCardStartContainer.RemoveCard(card);
            Destroy(card.gameObject);
        }
    }

    public IEnumerator StartAttract()
    {
        Dealer.Instance.PlayAnimation(Dealer.Animation.Attract);

        LimitCardContainerLayout layout = m_cardController.Container.Layout as LimitCardContainerLayout;
        int limit = layout.Limit;

        List<ChallengeCard> challengePrefabs = ChallengeManager.Instance.ChallengeCardPrefabs.ToList();

        int numFakeCards = Mathf.Max(0, challengePrefabs.Count - limit);
        layout.LayoutModel.SetFakeCardCount(numFakeCards, m_cardController.Container.Cards);

        m_cardController.TotalCards = challengePrefabs.Count;
        m_cardController.CardParticleWorld.RespawnAllParticles();

        List<Card> cardsToDeal = new List<Card>();

        for (int i = 0; i < challengePrefabs.Count && i < limit; ++i)
        {
            Card card = Card.Create(challengePrefabs[i], m_introductionCardStartContainer, true);
            cardsToDeal.Add(card);
        }

        // Cards wait in the start container for 7 seconds before dealing begins.
        yield return new WaitForSeconds(7);

        m_cardController.AnimateToEnd();

        while (cardsToDeal.Count > 0)
        {
            Card card = cardsToDeal[0];
            Card.Deal(new Card.DealData
                {
                    Card = card,
                    Arrange = false,
                    ToContainer = m_cardController.Container,
                });

            yield return new WaitForSeconds(0.5f);
            cardsToDeal.RemoveAt(0);
        }

        m_cardController.AddLoops();
    }

    /// <summary>
    /// The card list is copied because OnDealAction removes each card from the container during the
    /// discard.
    /// </summary>
    public void EndAttract()
    {
        // Move cards to their final position
        CardBatchDeal.Data cardData = new CardBatchDeal.Data
        {
            Cards = new List<Card>(m_cardController.Container.Cards),
            ToContainer = m_introductionCardStartContainer,
            MaxTotalDuration = 2,
            AccelerationRate = 0.98f,
            Direction = CardBatchDeal.Direction.BackToFront,
            OnDealAction = c => m_cardController.RemoveCard(c),
            Callback = CleanUpIntroductionCards,
        };

        // Cards return over at most 2 seconds. CleanUpIntroductionCards then destroys them.
        Card.Discard(cardData);

        Dealer.Instance.PlayAnimation(Dealer.Animation.CardsToTable);
    }
    #endregion

    /// <summary>
    /// Cleans up after the intro
    /// </summary>
    public void Clean()
    {
        foreach (IntroItem item in m_introItems)
        {
            item.Remove();
        }
        // Cleared so later registrations start from an empty list.
        m_introItems.Clear();
    }

    #region ITransition Implementation

    public bool Skip
    {
        // The world intro never reports a skip.
        get { return false; }
    }

    public bool CanProceed
    {
        get { return true; }
    }

    public IEnumerator WaitForSeconds(float a_time)
    {
        // Uses scaled time, so pausing time scale pauses the wait. A time of zero or less ends
        // without yielding.
        float startTime = Time.time;
        while (Time.time - startTime < a_time)
        {
            yield return null;
        }
    }
    #endregion
}
