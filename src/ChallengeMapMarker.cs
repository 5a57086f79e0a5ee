/*
 * Drives one map marker that floats over a challenge location. Set points two screen anchors at
 * the head attach node of the location's animated prop, fills the title label and calls
 * UpdateState to pick the icon and colour state. Show and Hide tween the public Offset property
 * with an expo-out ease, and Update copies Offset into the pivot every frame, so the tween moves
 * the marker indirectly. The tween fields act as state flags: Show and Hide each destroy the
 * opposite direction's tweens before starting their own.
 */
using UnityEngine;

public class ChallengeMapMarker : MonoBehaviour
{
    [SerializeField] private UILabel m_label;
    [SerializeField] private Transition m_transition;
    [SerializeField] private UIPanel m_clippingPanel;
    [SerializeField] private float m_labelClippingOffset;
    [SerializeField] private UISprite m_iconSprite;
    /// <summary>
    /// Every entry receives the same colour state in UpdateState.
    /// </summary>
    [SerializeField] private UIButtonColor[] m_spriteColours;
    /// <summary>
    /// Offset that Show tweens to; Hide tweens back to zero.
    /// </summary>
    [SerializeField] private Vector2 m_hoverOffset = Vector2.up;
    [SerializeField] private float m_offsetDuration = .3f;
    [SerializeField] private float m_clipDuration = .3f;
    [SerializeField] private WorldToScreenAnchor m_anchor;
    [SerializeField] private WorldToScreenAnchor m_bottomAnchor;
    [SerializeField] private Transform m_pivot;
    [SerializeField] private float m_clipDelay;

    private ChallengeMapLocation m_location;
    private Vector2 m_offset;
    /// <summary>
    /// These are only nulled by the opposite call, not when a tween ends, so after a finished Show
    /// a second Show still returns early until Hide runs.
    /// </summary>
    private GoTween m_showOffsetTween;
    private GoTween m_showClippingTween;
    private GoTween m_hideOffsetTween;
    private GoTween m_hideClippingTween;

    public ChallengeMapLocation Location
    {
        get { return m_location; }
    }

    /// <summary>
    /// Exposed as a property because AnimateOffset tweens it by the name "Offset"; renaming it
    /// breaks the tween.
    /// </summary>
    public Vector2 Offset
    {
        get { return m_offset; }
        set { m_offset = value; }
    }

    private void Update()
    {
        // Written every frame so the value set by the tween reaches the pivot.
        m_pivot.localPosition = m_offset;
    }

    public void Set(ChallengeMapLocation a_location)
    {
        m_location = a_location;

        Camera cam = UI3D.Instance.UICamera.cachedCamera;

        Transform headTransform = m_location.AnimatedProp.Model.FindAttachNode("head");

        // Both anchors project the same head node through the UI camera.
        m_anchor.Set(cam, headTransform.gameObject);
        m_bottomAnchor.Set(cam, headTransform.gameObject);

        UIUtils.SetLabelText(m_label, m_location.CardPrefab.Title, m_location.CardPrefab.StringLibrary);

        // Runs last so the icon and completion colour are correct before the marker is ever shown.
        UpdateState();
    }

    /// <summary>
    /// Uses the Hover colour state to mark completed challenges: 0 completions gives Normal, 2
    /// gives Hover, and a missing ChallengeManager leaves Normal.
    /// </summary>
    public void UpdateState()
    {
        UIButtonColor.State state = UIButtonColor.State.Normal;

        if (ChallengeManager.Instance != null)
        {
            int timesCompleted = ChallengeManager.Instance.GetTimesCompleted(m_location.CardPrefab);

            if (timesCompleted > 0)
            {
                state = UIButtonColor.State.Hover;
            }
        }

        for (int i = 0; i < m_spriteColours.Length; i++)
        {
            m_spriteColours[i].state = state;
        }

        m_iconSprite.spriteName = m_location.CardPrefab.ChallengePrefab.SpriteName;
    }

    public void Show()
    {
        // Already being displayed, return.
        if (m_showOffsetTween != null || m_showClippingTween != null)
        {
            return;
        }

        // Was transitioning out, kill that tween.
        if (m_hideOffsetTween != null)
        {
            m_hideOffsetTween.destroy();
            m_hideOffsetTween = null;
        }

        if (m_hideClippingTween != null)
        {
            m_hideClippingTween.destroy();
            m_hideClippingTween = null;
        }

        // The transition is shown before the offset starts moving up.
        m_transition.SetAutoShow();

        m_showOffsetTween = AnimateOffset(m_hoverOffset);
    }

    public void Hide()
    {
        // Already being hidden, return.
        if (m_hideOffsetTween != null || m_hideClippingTween != null)
        {
            return;
        }

        // Was transitioning in, kill that tween.
        if (m_showOffsetTween != null)
        {
            m_showOffsetTween.destroy();
            m_showOffsetTween = null;
        }

        if (m_showClippingTween != null)
        {
            m_showClippingTween.destroy();
            m_showClippingTween = null;
        }

        // The hide tween is started before the transition is told to hide.
        m_hideOffsetTween = AnimateOffset(Vector2.zero);

        m_transition.SetAutoHide(false);
    }

    /// <summary>
    /// Tweens over m_offsetDuration (0.3 s by default); autoRemoveOnComplete lets Go drop it when
    /// done, though the field still holds it.
    /// </summary>
    private GoTween AnimateOffset(Vector2 a_offset)
    {
        GoTweenConfig config = new GoTweenConfig()
            .vector2Prop("Offset", a_offset)
            .setEaseType(GoEaseType.ExpoOut);

        GoTween tween = Go.to(this, m_offsetDuration, config);
        tween.autoRemoveOnComplete = true;

        return tween;
    }

    /// <summary>
    /// Moves the pivot's widgets to the given depth, then copies the panel's base clip region and
    /// changes only z, which is the width in NGUI's (x, y, width, height) layout, tweening to it
    /// after m_clipDelay.
    /// </summary>
    private GoTween AnimateClippingPanel(float a_clipZ, int a_panelDepth)
    {
        NGUITools.AdjustDepth(m_pivot.gameObject, a_panelDepth);

        Vector4 clipRange = m_clippingPanel.baseClipRegion;
        clipRange.z = a_clipZ;

        GoTweenConfig config = new GoTweenConfig()
            .vector4Prop("baseClipRegion", clipRange)
            .setEaseType(GoEaseType.ExpoOut)
            .setDelay(m_clipDelay);

        GoTween tween = Go.to(m_clippingPanel, m_clipDuration, config);
        tween.autoRemoveOnComplete = true;
        return tween;
    }
}
