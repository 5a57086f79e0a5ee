/*
 * Reveals the encounter cards on a set of map slots and returns them through a callback. The
 * camera only moves when a_moveCamera is set and at least one slot is not hidden. In that case
 * Show pushes the map menu if needed, caches the current UI selection, blocks input, hides the
 * hand and blends to the reveal camera. EncounterCard.Reveal then calls back into Cleanup, which
 * waits for a click on m_selectable, updates every slot and undoes the menu, camera and hand
 * steps. Cleanup can trigger a map-reveal event, then restores the cached selection before handing
 * the revealed cards to the caller.
 */
using Fentera;
using Action = System.Action;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevealMapLayoutSlots : MonoBehaviour
{
    /// <summary>
    /// Looked up on every access; no RequireComponent guarantees the component is there.
    /// </summary>
    private UISelectableGroup SelectableGroup { get { return GetComponent<UISelectableGroup>(); } }
    private Menu Menu { get { return MenuManager.Instance.MapMenu; } }

    [SerializeField] private UISelectable m_selectable;

    /// <summary>
    /// These three fields are filled in Show before input is blocked and read back by
    /// RestoreSelection.
    /// </summary>
    private UISelectable m_cachedSelectedObject = null;
    private UISelectableGroup m_cachedSelectedGroup = null;
    /// <summary>
    /// True only if a group was both selected and locked, so RestoreSelection relocks only in that
    /// case.
    /// </summary>
    private bool m_cachedLockedGroup = false;

    /// <summary>
    /// Set by Cleanup and cleared by OnClick; Cleanup's loop checks it once per frame.
    /// </summary>
    private bool m_waitingForInput = false;

    public void Awake() {
        m_selectable.SelectAction = (s) => OnClick();
    }

    /// <summary>
    /// The revealed cards reach the caller through a_callback, possibly many frames later.
    /// </summary>
    public void Reveal(IEnumerable<MapLayoutSlot> a_slots, bool a_moveCamera, bool a_triggerEvent, Action<IEnumerable<Card>> a_callback) {
        StartCoroutine(Show(a_slots, a_moveCamera, a_triggerEvent, a_callback));
    }

    public IEnumerator Show(IEnumerable<MapLayoutSlot> a_slots, bool a_moveCamera, bool a_triggerEvent, Action<IEnumerable<Card>> a_callback) {
        UISelection selection = m_selectable.Selection;

        List<EncounterCard> cards = new List<EncounterCard>();
        bool slotsRevealed = false;
        foreach(MapLayoutSlot s in a_slots) {
            // Only top cards that are EncounterCard are revealed, but Cleanup still calls
            // UpdateSlot on every slot in a_slots.
            EncounterCard ec = s.TopCard as EncounterCard;
            if(ec != null) {
                ec.PopHighlight();
                cards.Add(ec);

                if(!s.Hidden) {
                    slotsRevealed = true;
                }
            }
        }

        // If every slot holding an encounter card is hidden, the camera stays put even when
        // a_moveCamera is true.
        bool moveCamera = a_moveCamera && slotsRevealed;
        bool popRequired = false;
        
        if(moveCamera) {            
            // popRequired records that this call pushed the menu, so Cleanup pops only what was
            // pushed here. The push is retried each frame until it succeeds.
            if(MenuManager.Instance.CurrentMenu(Menu.Priority) != Menu) {
                popRequired = true;

                while(!MenuManager.Instance.Push(this.Menu)) {
                    yield return null;
                }
            }

            m_cachedSelectedObject = selection.HoveredObject;
            m_cachedSelectedGroup = selection.SelectedGroup;
            // A locked group counts only when a group was also selected.
            m_cachedLockedGroup = selection.LockedGroup != null && m_cachedSelectedGroup != null;

            // While the reveal camera is shown, all input is blocked except m_selectable.
            UISelection.BlockSelection(m_selectable);
            DeckManager.Instance.HidePlayerHand(false, false);

            CardCamera.Instance.Add(CardCamera.Instance.RevealCamera);
            yield return StartCoroutine(CardCamera.Instance.WaitForBlend());
        }

        EncounterCard.RevealData revealData = new EncounterCard.RevealData { 
            Cards = cards, 
            OnReposition = PlayRevealAnimation, 
            GetContainerEffect = (CardContainer cc) => cc.CardPositionFlightPath,
            Callback = (c) => OnCardsRevealed(c, a_slots, moveCamera, popRequired, a_triggerEvent, a_callback)
        };

        EncounterCard.Reveal(revealData);
    }       

    private void PlayRevealAnimation(CardContainer a_container) {
        // Only MapLayoutSlot containers play the slot reveal animation; other containers are
        // skipped.
        MapLayoutSlot mls = a_container as MapLayoutSlot;
        if(mls != null) {
            mls.PlayRevealAnimation(CardManager.Instance.CardRevealData);
        }
    }
   
    void OnCardsRevealed(IEnumerable<Card> a_revealedCards, IEnumerable<MapLayoutSlot> a_slots, bool a_moveCamera, bool a_popRequired, bool a_triggerEvent, Action<IEnumerable<Card>> a_callback) {
        // Reveal's callback is a plain method, so the follow-up work is restarted as a coroutine
        // here.
        StartCoroutine(Cleanup(a_revealedCards, a_slots, a_moveCamera, a_popRequired, a_triggerEvent, a_callback));
    }

    IEnumerator Cleanup(IEnumerable<Card> a_revealedCards, IEnumerable<MapLayoutSlot> a_slots, bool a_moveCamera, bool a_popRequired, bool a_triggerEvent, Action<IEnumerable<Card>> a_callback) {        
        if (a_moveCamera) {
            // m_selectable becomes the locked, hovered object so that one click on it ends the
            // wait. The click arrives through OnClick.
            m_selectable.IsSelectable = true;

            UISelection.UnlockGroup(SelectableGroup);
            UISelection.TrySetGroup(SelectableGroup, true);
            UISelection.LockGroup(SelectableGroup, null);

            UISelection.LockHoveredObject(SelectableGroup);

            m_waitingForInput = true;
            while (m_waitingForInput) {
                yield return null;
            }

            m_selectable.IsSelectable = false;
            UISelection.BlockSelection(SelectableGroup);
        }

        // Slots are refreshed after the wait on both paths, before the camera moves back.
        foreach(MapLayoutSlot slot in a_slots) {
            slot.UpdateSlot();
        }

        if (a_moveCamera) {
            if (a_popRequired) {                        
                // Retried each frame until the pop succeeds, as the push was in Show.
                while(!MenuManager.Instance.Pop(Menu.Priority)) {
                    yield return null;
                }
            }

            CardCamera.Instance.Remove(CardCamera.Instance.RevealCamera);
            yield return StartCoroutine(CardCamera.Instance.WaitForBlend());

            DeckManager.Instance.ShowPlayerHand(false, false);

            // The camera path restores the cached selection before completing; the other path
            // completes directly.
            OnCleanupComplete(a_triggerEvent, () => RestoreSelection(a_revealedCards, a_callback));            
        }
        else {
            OnCleanupComplete(a_triggerEvent, () => OnComplete(a_revealedCards, a_callback));
        }        
    }

    void OnCleanupComplete(bool a_triggerEvent, Action a_callback) {
        if(a_triggerEvent) {
            // With a_triggerEvent set, a_callback runs from the handler given to
            // EventManager.Trigger for CardEventOnMapReveal rather than at once.
            EventManager.Trigger<CardEventOnMapReveal>((a) => {
                a_callback(); 
            });
        }
        else {
            a_callback();
        }
    }

    void RestoreSelection(IEnumerable<Card> a_revealedCards, Action<IEnumerable<Card>> a_callback) {
        // Starts from whether the group was locked. It is dropped if the selection can't be put
        // back, so a group is never relocked after a failed restore.
        bool hasCache = m_cachedLockedGroup;

        if (m_cachedSelectedGroup != null) {
            UISelection.UnlockGroup(m_cachedSelectedGroup);
        }
        if (m_cachedSelectedObject != null) {
            if (!UISelection.TrySetGroup(m_cachedSelectedGroup, m_cachedSelectedObject, false)) {
                hasCache = false;
            }
        }
        else if (m_cachedSelectedGroup != null && UISelectionManager.GetSelection(m_cachedSelectedGroup.SelectionCategory).SelectedGroup != m_cachedSelectedGroup) {
            if (!UISelection.TrySetGroup(m_cachedSelectedGroup, false)) {
                hasCache = false;
            }
        }

        if (hasCache) {
            UISelection.LockGroup(m_cachedSelectedGroup, null);
        }

        OnComplete(a_revealedCards, a_callback);        
    }

    void OnComplete(IEnumerable<Card> a_revealedCards, Action<IEnumerable<Card>> a_callback) {
        // A null callback is allowed; the cards are then simply not passed on.
        if(a_callback != null) {
            a_callback(a_revealedCards);
        }
    }

    void OnClick() {
        // Wired in Awake; clearing the flag ends Cleanup's per-frame wait.
        m_waitingForInput = false;
    }
}
