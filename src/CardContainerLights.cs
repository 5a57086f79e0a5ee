/*
 * Fades the listed lights up when the sibling card container gains its first card, and down to
 * zero when it empties or is disabled. Awake records each light's inspector intensity as its on
 * target. Arrival, removal and disable events, plus an Update check for count changes made without
 * events, all compare against m_previousCardCount, so only empty-to-occupied and occupied-to-empty
 * changes start tweens. A light's running tween is destroyed before a new one starts.
 */
using UnityEngine;

[RequireComponent(typeof(CardContainer))]
public class CardContainerLights : MonoBehaviour
{
    [SerializeField]
    private Light[] m_lights;

    [SerializeField]
    private float m_duration = .3f;

    [SerializeField]
    private GoEaseType m_easeType = GoEaseType.QuadIn;

    private CardContainer m_cardContainer;
    private int m_previousCardCount;

    private GoTweenConfig[] m_cachedOnTweens;

    private GoTween[] m_currentTweens;

    private float[] m_cachedIntensities;

    private bool m_disabled;

    /// <summary>
    /// One shared zero-intensity target, put in a fresh config for every light on fade-out.
    /// </summary>
    private static readonly LightIntensityPropertyTween _tweenToOff = new LightIntensityPropertyTween(0, false);

    void Awake()
    {
        m_cardContainer = GetComponent<CardContainer>();
        m_previousCardCount = m_cardContainer.Cards.Count;

        m_cardContainer.CardArrivedEvent += OnCardArrivedEvent;
        m_cardContainer.CardRemovedEvent += OnCardRemovedEvent;
        m_cardContainer.OnDisableCardsEvent += OnDisableCardsEvent;

        // Cache the original intensities in order to tween from the original intensity down to zero
        m_cachedIntensities = new float[m_lights.Length];
        for (int i = 0; i < m_lights.Length; i++)
        {
            m_cachedIntensities[i] = m_lights[i].intensity;
        }
    }

    void Start()
    {
        for (int i = 0; i < m_lights.Length; ++i)
        {
            // Lights start dark only if the container was empty in Awake; otherwise they keep
            // their inspector intensity.
            if( m_previousCardCount == 0 )
            {
                m_lights[i].intensity = 0;
                m_lights[i].enabled = false;
            }
        }
    }

    private void OnDisableCardsEvent(bool tf)
    {
        m_disabled = tf;
        if (m_disabled)
            OnCardRemovedEvent(null);
        else
            OnCardArrivedEvent(null);
    }

    void Update()
    {
        // While disabled the container counts as empty, so disabling turns the lights off even
        // with cards present.
        int currentCardCount = m_disabled ? 0 : m_cardContainer.Cards.Count;
        if (currentCardCount != m_previousCardCount)
        {
            // Deal with cards being dealt outside of events
            if (currentCardCount > 0)
            {
                OnCardArrivedEvent(null);
            }
            else
            {
                OnCardRemovedEvent(null);
            }
        }
    }

    private void CacheTweens()
    {
        m_cachedOnTweens = new GoTweenConfig[m_lights.Length];
        for (int i = 0; i < m_lights.Length; i++)
        {
            // Each on-tween aims at the intensity cached in Awake, not the light's current value,
            // which may already be faded.
            m_cachedOnTweens[i] = new GoTweenConfig()
                .addTweenProperty(new LightIntensityPropertyTween(m_cachedIntensities[i], false))
                .setEaseType(m_easeType);
        }
    }

    private void OnCardRemovedEvent(Card card)
    {
        // Fade out only on a change from some cards to none, e.g. previous 1 and current 0; going
        // from 3 to 2 leaves the lights alone.
        bool transitionToOff = (m_previousCardCount != 0);
        int currentCardCount = m_disabled ? 0 : m_cardContainer.Cards.Count;
        transitionToOff &= (currentCardCount == 0);

        if (transitionToOff)
        {
            if (m_currentTweens == null)
            {
                m_currentTweens = new GoTween[m_lights.Length];
            }

            for (int i = 0; i < m_lights.Length; ++i)
            {
                GoTween tween = m_currentTweens[i];
                if (tween != null)
                {
                    tween.destroy();
                }

                m_currentTweens[i] = Go.to(m_lights[i], m_duration, new GoTweenConfig().addTweenProperty(_tweenToOff));
            }
        }

        m_previousCardCount = currentCardCount;
    }

    private void OnCardArrivedEvent(Card card)
    {
        if (m_cachedOnTweens == null)
        {
            // If we have not yet cached our tween configs (because we had
            // cards when we started the scene), then do it now.
            CacheTweens();
        }

        // Fade in only from a stored count of zero while not disabled and with cards present;
        // re-enabling also reaches this through a null card.
        bool wasOff = (m_previousCardCount == 0) && !m_disabled && m_cardContainer.Cards.Count > 0;
        if (wasOff)
        {
            // Transition from off to on
            if (m_currentTweens == null)
            {
                m_currentTweens = new GoTween[m_lights.Length];
            }

            for (int i = 0; i < m_lights.Length; ++i)
            {
                GoTween tween = m_currentTweens[i];
                if (tween != null)
                {
                    tween.destroy();
                }

                m_currentTweens[i] = Go.to(m_lights[i], m_duration, m_cachedOnTweens[i]);
            }
        }
        // Stored after the check so the next call compares against this count.
        m_previousCardCount = (m_disabled) ? 0 : m_cardContainer.Cards.Count;
    }
}
