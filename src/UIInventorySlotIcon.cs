/*
 * A 2D icon that follows one equipment slot. It subscribes to the slot's events in Awake and to
 * the container's hover event in Start. On init it lines up horizontally with the slot across the
 * 3D and 2D UI cameras. It plays its sprite tweens on push back and bring forward, moves to its
 * local origin and reveals its line tweens on expand, and returns to its start position on
 * retract. While not expanded, hovering scales it up.
 */
using UnityEngine;

public class UIInventorySlotIcon : MonoBehaviour
{
    #region Inspector Interface

    [SerializeField]
    private UIInventorySlot m_slot;
    [SerializeField]
    private UIInventorySlotSprite m_slotSprite;
    [SerializeField]
    private UITweener[] m_spriteTweeners;
    [SerializeField]
    private UITweener[] m_lineTweeners;

    #endregion

    #region Members

    [SerializeField] private float m_hoveredScale = 1.5f;
    private Vector3 m_startPosition;
    private GoTween m_posTween;
    private GoTween m_scaleTween;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        m_slot.OnInit += new UIInventorySlot.SlotDelegate(OnSlotInit);
        m_slot.OnPushBack += new UIInventorySlot.SlotDelegate(OnSlotPushBack);
        m_slot.OnBringForward += new UIInventorySlot.SlotDelegate(OnSlotBringForward);
        m_slot.OnExpand += new UIInventorySlot.SlotDelegate(OnSlotExpand);
        m_slot.OnRetract += new UIInventorySlot.SlotDelegate(OnSlotRetract);
    }

    private void Start()
    {
        m_slot.Container.Selectable.OnHoverEvent += new UISelectable.HoverDelegate(OnSlotHovered);
    }

    private void OnDestroy()
    {
        m_slot.OnPushBack -= new UIInventorySlot.SlotDelegate(OnSlotPushBack);
        m_slot.OnBringForward -= new UIInventorySlot.SlotDelegate(OnSlotBringForward);
        m_slot.OnExpand -= new UIInventorySlot.SlotDelegate(OnSlotExpand);
        m_slot.OnRetract -= new UIInventorySlot.SlotDelegate(OnSlotRetract);
        m_slot.Container.Selectable.OnHoverEvent -= new UISelectable.HoverDelegate(OnSlotHovered);
    }

    #endregion

    #region Private Methods

    private void OnSlotInit(UIInventorySlot a_slot)
    {
        // The slot's screen X comes from the 3D UI camera, while the icon keeps its own screen Y
        // and depth from the 2D camera. The combined point is converted back to a world position,
        // which is stored for Retract.
        Vector3 slotSPos = UI3D.Instance.UICamera.cachedCamera.WorldToScreenPoint(m_slot.transform.position);
        Vector3 tSPos = UI2D.Instance.UICamera.cachedCamera.WorldToScreenPoint(transform.position);
        tSPos.x = slotSPos.x;

        m_startPosition = UI2D.Instance.UICamera.cachedCamera.ScreenToWorldPoint(tSPos);
        transform.position = m_startPosition;

        UpdateSprite();
    }

    private void OnSlotPushBack(UIInventorySlot a_slot)
    {
        foreach(UITweener spriteTweener in m_spriteTweeners)
        {
            // Going back, the sprite tweens reverse with no delay. Coming forward, they wait 0.2
            // seconds after the slot tween starts.
            spriteTweener.delay = 0f;
            spriteTweener.PlayReverse();
        }
    }

    private void OnSlotBringForward(UIInventorySlot a_slot)
    {
        UpdateSprite();

        foreach(UITweener spriteTweener in m_spriteTweeners)
        {
            spriteTweener.delay = 0.2f;
            spriteTweener.PlayForward();
        }
    }

    private void OnSlotExpand(UIInventorySlot a_slot)
    {
        // Hover scaling is switched off while the slot is expanded and switched back on in
        // OnSlotRetract.
        m_slot.Container.Selectable.OnHoverEvent -= new UISelectable.HoverDelegate(OnSlotHovered);

        if(m_posTween != null)
        {
            // Any running position tween is destroyed before a new one starts, so two tweens never
            // drive the transform at once.
            m_posTween.destroy();
        }
        m_posTween = Go.to(transform, 0.2f, new GoTweenConfig().localPosition(Vector3.zero));

        foreach(UITweener lineTweener in m_lineTweeners)
        {
            lineTweener.delay = 0.2f;
            lineTweener.PlayForward();
        }
    }

    private void OnSlotRetract(UIInventorySlot a_slot)
    {
        UpdateSprite();

        m_slot.Container.Selectable.OnHoverEvent += new UISelectable.HoverDelegate(OnSlotHovered);

        if(m_posTween != null)
        {
            m_posTween.destroy();
        }
        foreach(UITweener lineTweener in m_lineTweeners)
        {
            lineTweener.delay = 0f;
            lineTweener.PlayReverse();
        }
        // The order is reversed from expand: the lines retract at once, and the icon only starts
        // moving back after 0.2 seconds.
        m_posTween = Go.to(transform, 0.2f, new GoTweenConfig().setDelay(0.2f).position(m_startPosition));
    }

    private void OnSlotHovered(UISelectable a_selectable, bool a_hover)
    {
        if (m_scaleTween != null) {
            m_scaleTween.destroy();
        }

        // When the hover ends the scale returns to 1. When hovered it uses m_hoveredScale, which
        // defaults to 1.5.
        float newScale = !a_hover ? 1f : m_hoveredScale;
        m_scaleTween = Go.to(transform, 0.1f, new GoTweenConfig().scale(newScale));
    }
    
    #endregion

    #region Protected Methods

    protected virtual void UpdateSprite()
    {
        if(m_slotSprite != null)
        {
            m_slotSprite.Set();
        }
    }

    #endregion
}
