/*
 * Lets the player step through the cards on the wheel of fortune and discard one of them.
 * OnExecute installs a temporary selectable as the wheel group's default selectable. Left and
 * right navigation are routed to OnSelectableNavigate, and the F3 nav button to OnSelected; the
 * wheel then starts on segment 0. Highlighting and wheel rotation are driven by the SelectedIndex
 * setter, which removes the old segment's highlight before highlighting and rotating to the new
 * one. Selecting discards the card, removes its segment and resizes the layout, while cancelling
 * discards nothing. Both paths clear F3, restore the saved default selectable and block the group,
 * and OnStop removes and destroys the temporary selectable.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Felvin's Favour")]
[Category("Bespoke")]
public class FelvinsFavourTask : ActionTask
{
    [SerializeField, HideInInspector]
    public StringLink m_title = new StringLink();
    [SerializeField, HideInInspector]
    public StringLink m_select = new StringLink();
    [SerializeField, HideInInspector]
    public StringLink m_cancel = new StringLink();

    /// <summary>
    /// Fetched from the deck manager's spin container on every access rather than cached.
    /// </summary>
    private WheelOfFortune Wheel { get { return DeckManager.Instance.WheelSpinContainer.GetComponent<WheelOfFortune>(); } }

    private UISelectable m_selectable;
    private UISelectable m_oldDefaultSelectable;
    /// <summary>
    /// The value -1 means no segment is highlighted.
    /// </summary>
    private int m_selectedIndex = -1;

    /// <summary>
    /// This property is write-only. Assigning -1 only drops the current highlight and does not move
    /// the wheel. Any other value indexes Wheel.Segments directly, so it must lie between 0 and
    /// Count - 1.
    /// </summary>
    private int SelectedIndex
    {
        set
        {
            var wheel = Wheel;

            if (m_selectedIndex != -1)
            {
                var oldSegment = wheel.Segments[m_selectedIndex];
                oldSegment.card.PopHighlight(false);
            }

            m_selectedIndex = value;

            if (m_selectedIndex != -1)
            {
                var segment = wheel.Segments[m_selectedIndex];
                segment.card.PushHighlight(Card.HighlightType.Focus);
                wheel.GoToSegment(m_selectedIndex);
            }
        }
    }

    protected override void OnExecute()
    {
        GameObject selectableGO = new GameObject("Felvin's Favour Selectable");
        m_selectable = selectableGO.AddComponent<UISelectable>();
        m_selectable.ContextStringLibrary = (ownerSystem as IStringLibraryOwner).StringLibrary;
        m_selectable.TitleContextText = m_title;
        m_selectable.CancelContextText = m_cancel;
        m_selectable.InheritText = false;
        m_selectable.OnNavigateEvent += OnSelectableNavigate;

        var selectableGroup = Wheel.SelectableGroup;
        // The previous default is kept so that OnSelected or OnCancelled can put it back.
        m_oldDefaultSelectable = selectableGroup.DefaultSelectable;
        selectableGroup.DefaultSelectable = m_selectable;
        selectableGroup.Add(m_selectable);
        m_selectable.CancelAction = OnCancelled;

        UISelection.UnlockGroup(selectableGroup);
        if (UISelection.TrySetGroup(selectableGroup, true))
        {
            UISelection.LockGroup(selectableGroup, null);
            UISelection.LockHoveredObject(selectableGroup);
        }

        var primaryNavBar = UI2D.Instance.PrimaryNavBar;
        NavBarButton.Data f3Data =
            new NavBarButton.Data()
            {
                Action = OnSelected,
                Text = m_select,
                StringLibrary = m_selectable.ContextStringLibrary
            };

        primaryNavBar.SetF3Button(f3Data);

        SelectedIndex = 0;
    }

    protected override void OnStop()
    {
        var wheel = Wheel;
        var selectableGroup = wheel.SelectableGroup;
        selectableGroup.Remove(m_selectable);
        ObjectUtils.Destroy(m_selectable);
        m_selectable = null;
    }

    private void OnSelected(UISelectable a_selectable)
    {
        var primaryNavBar = UI2D.Instance.PrimaryNavBar;
        primaryNavBar.ClearF3Button();

        var wheel = Wheel;
        // The card and the index are captured before SelectedIndex is reset to -1, because the
        // setter overwrites m_selectedIndex.
        var card = wheel.Segments[m_selectedIndex].card;
        int index = m_selectedIndex;
        SelectedIndex = -1;

        // EndAction runs only from the discard callback, so the action keeps running until the
        // discard completes. The wheel bookkeeping below happens straight away.
        Card.Discard(card,
            (c, cc) =>
            {
                EndAction();
            }
        );

        // The segment is removed at the saved index, then CardCapacity is set to the new count and
        // the cards are repositioned so the wheel closes the gap.
        wheel.Segments.RemoveAt(index);

        // Chance cards are also listed in CreatedChanceCards, so a discarded one is dropped from
        // that list as well.
        var chanceCard = card as ChanceCard;

        if(chanceCard != null)
        {
            wheel.CreatedChanceCards.Remove(chanceCard);
        }

        var layout = wheel.SpinContainer.Layout as WheelSpinLayout;
        layout.CardCapacity = wheel.Segments.Count;
        wheel.SpinContainer.RepositionCards(null);

        var wheelSelectableGroup = wheel.SelectableGroup;
        wheelSelectableGroup.DefaultSelectable = m_oldDefaultSelectable;
        m_oldDefaultSelectable = null;
        UISelection.BlockSelection(wheelSelectableGroup);
    }

    private void OnCancelled(UISelectable a_selectable)
    {
        var primaryNavBar = UI2D.Instance.PrimaryNavBar;
        primaryNavBar.ClearF3Button();

        SelectedIndex = -1;

        var wheel = Wheel;
        var wheelSelectableGroup = wheel.SelectableGroup;
        wheelSelectableGroup.DefaultSelectable = m_oldDefaultSelectable;
        m_oldDefaultSelectable = null;
        UISelection.BlockSelection(wheelSelectableGroup);

        EndAction();
    }

    private void OnSelectableNavigate(InputButton a_inputButton)
    {
        // Left increments the index and Right decrements it. Any other button leaves the index
        // equal to m_selectedIndex, so nothing changes.
        int index = m_selectedIndex;

        switch (a_inputButton)
        {
            case InputButton.Left:
                index++;
                break;

            case InputButton.Right:
                index--;
                break;
        }

        if(index != m_selectedIndex)
        {
            int segments = Wheel.Segments.Count;
            // C# % keeps the sign of the left operand, so wrapping needs two steps. With 5
            // segments, stepping right from 0 gives -1 % 5 = -1, which becomes 5 + -1 = 4.
            // Stepping left from 4 gives 5 % 5 = 0.
            index %= segments;

            if (index < 0)
            {
                index = segments + index;
            }

            SelectedIndex = index;
        }
    }
}
