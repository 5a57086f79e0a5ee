/*
 * Lays out the active children of a content transform in a row or column at a fixed spacing, and
 * scrolls that content so that a window of m_numDisplayItems items stays in view. Reposition
 * rebuilds the child list, places each child and positions the content, then calls ScrollToItem.
 * Input reaches the browser through the group's scroll action and through each child's select and
 * navigate events, which SetupChild hooks up. m_lowerBound and m_upperBound mark the visible
 * window: ScrollToItem shifts them and tweens the content to match. Reposition must run before any
 * handler, because m_children is only created there.
 */
using UnityEngine;
using System.Collections.Generic;
using Fentera;

[RequireComponent(typeof(UISelectableGroup))]
public class SimpleBrowser : MonoBehaviour
{
    #region enums
    private enum Direction
    {
        Horizontal,
        Vertical,
    }

    private enum Sorting
    {
        None,
        Alphabetic,
    }
    #endregion
    
    #region constants

    #endregion

    #region fields
    [SerializeField]
    private Direction m_direction;
    [SerializeField]
    private Sorting m_sorting;
    [SerializeField]
    private float m_itemSize;
    [SerializeField]
    private float m_itemPadding;
    [SerializeField]
    private int m_numDisplayItems;
    [SerializeField]
    private float m_scrollSpeed = 0.3f;
    [SerializeField]
    private Transform m_contentTransform;

    /// <summary>
    /// Active children in layout order, sorted by name when Alphabetic sorting is chosen; null
    /// until UpdateChildren runs.
    /// </summary>
    protected List<Transform> m_children;

    /// <summary>
    /// Index of the item last scrolled to or picked; Scroll steps from this value.
    /// </summary>
    private int m_currentIndex;
    private UISelectableGroup m_selectableGroup;
    /// <summary>
    /// The running content tween, destroyed before a new one starts so two tweens never drive
    /// localPosition at once.
    /// </summary>
    private GoTween m_tween;

    /// <summary>
    /// First and last index of the visible window; they always stay m_numDisplayItems - 1 apart,
    /// since Awake sets them that way and ScrollToItem only moves them together.
    /// </summary>
    private int m_lowerBound;
    private int m_upperBound;
    #endregion

    #region properties
    public Transform ContentTransform
    {
        get { return m_contentTransform; }
    }

    /// <summary>
    /// True only when there are more active children than display slots, e.g. 7 children with 5
    /// slots; reading it before Reposition throws, as m_children is still null.
    /// </summary>
    private bool CanScroll
    {
        get
        {
            return m_children.Count > m_numDisplayItems;
        }
    }
    #endregion

    #region methods
    private void Awake()
    {
        m_selectableGroup = gameObject.GetComponent<UISelectableGroup>();
        // Scroll deltas from the group itself are routed to the same handler that SetupChild gives
        // each child.
        m_selectableGroup.ScrollAction = HandleOnScrolled;

        m_lowerBound = 0;
        m_upperBound = m_numDisplayItems - 1;
    }

    private void OnEnable()
    {
    }

    protected void HandleOnScrolled(UISelectable a_selectable, float a_delta)
    {
        // A negative delta asks for the item just after the window and a positive one for the item
        // just before it, so ScrollToItem finds it outside and moves the window one step.
        if (a_delta < 0)
        {
            ScrollToItem(m_upperBound + 1);
        }
        else if (a_delta > 0)
        {
            ScrollToItem(m_lowerBound - 1);
        }
    }

    protected void HandleOnNavigate(InputButton a_inputButton)
    {
        // Only the two buttons along the browser's own axis move it, as -1 or +1; every other
        // button is ignored.
        if (m_direction == Direction.Horizontal)
        {
            switch (a_inputButton)
            {
                case InputButton.Left:
                    Scroll(-1);
                    break;
                case InputButton.Right:
                    Scroll(1);
                    break;
            }
        }
        else if (m_direction == Direction.Vertical)
        {
            switch (a_inputButton)
            {
                case InputButton.Up:
                    Scroll(-1);
                    break;
                case InputButton.Down:
                    Scroll(1);
                    break;
            }
        }
    }

    private void Scroll(int a_delta)
    {
        if (CanScroll)
        {
            int currentIndex = m_currentIndex;
            int newScroll = currentIndex;
            newScroll += a_delta;
            // Keeps the step inside the list, so pressing past either end stays on the first or
            // last item.
            newScroll = Mathf.Clamp(newScroll, 0, m_children.Count - 1);
            ScrollToItem(newScroll);
        }
    }

    private void UpdateChildren()
    {
        // Rebuilt from scratch on every Reposition; inactive children are left out and get no
        // position.
        m_children = new List<Transform>();
        int numChildren = ContentTransform.childCount;
        for (int i = 0; i < numChildren; ++i)
        {
            Transform child = ContentTransform.GetChild(i);

            if (child.gameObject.activeSelf)
            {
                SetupChild(child);
                m_children.Add(child);

            }
        }

        switch (m_sorting)
        {
            case Sorting.None:
                break;

            case Sorting.Alphabetic:
                // Sorts by GameObject name with the culture-aware string.Compare, which changes
                // only the layout order, not the hierarchy order.
                m_children.Sort((a, b) =>
                {
                    return string.Compare(a.name, b.name);
                });
                break;
        }
    }

    /// <summary>
    /// Handlers are removed before being added, so repeated Reposition calls never subscribe the
    /// same child twice.
    /// </summary>
    protected virtual void SetupChild(Transform a_child)
    {
        UISelectable selectable = a_child.GetComponent<UISelectable>();
        if (selectable != null)
        {
            selectable.OnSelectEvent -= HandleOnSelected;
            selectable.OnSelectEvent += HandleOnSelected;
            selectable.OnNavigateEvent -= HandleOnNavigate;
            selectable.OnNavigateEvent += HandleOnNavigate;
            selectable.ScrollAction = HandleOnScrolled;
        }
    }

    private void HandleOnSelected(UISelectable a_selectable)
    {
        for (int i = 0; i < m_children.Count; ++i)
        {
            UISelectable selectable = m_children[i].GetComponent<UISelectable>();
            if (selectable == a_selectable)
            {
                // Selections made with a controller are ignored here; only other device classes
                // record the index and scroll.
                if (InputManager.ActiveDeviceClass != InControl.InputDeviceClass.Controller)
                {
                    m_currentIndex = i;
                    ScrollToItem(m_currentIndex);
                }
                return;
            }
        }
    }

    protected void HandleOnChildHover(UISelectableGroup a_group, UISelectable a_child, bool a_hovered)
    {
        for (int i = 0; i < m_children.Count; ++i)
        {
            UISelectableGroup group = GetChildSelectableGroup(m_children[i]);
            if (group == a_group)
            {
                if (a_hovered)
                {
                    // With a controller, hovering a child scrolls to it; with other devices it
                    // only records the index without scrolling.
                    if(InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller) 
                    {
                        ScrollToItem(i);
                    }
                    else
                    {
                        m_currentIndex = i;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// The base browser maps no child to a group; subclasses override this so hover events can be
    /// matched.
    /// </summary>
    protected virtual UISelectableGroup GetChildSelectableGroup(Transform a_child)
    {
        return null;
    }

    [ContextMenu("Reposition")]
    public void Reposition()
    {
        UpdateChildren();

        for (int i = 0; i < m_children.Count; ++i)
        {
            Vector3 localPosition = Vector3.zero;
            if (m_direction == Direction.Horizontal)
            {
                // Each step is item size plus padding, e.g. size 100 and padding 20 put child 3 at
                // x = 360; vertical lists grow downward along negative y.
                localPosition.x = (m_itemSize + m_itemPadding) * i;
            }
            else if (m_direction == Direction.Vertical)
            {
                localPosition.y = -(m_itemSize + m_itemPadding) * i;
            }
            m_children[i].transform.localPosition = localPosition;
        }

        Vector3 contentPosition = ContentTransform.localPosition;
        if (!CanScroll)
        {
            // When everything fits, the content shifts back by half its span to centre the row,
            // e.g. 3 items at 120 per step sit at 0, 120 and 240, and x = -120 brings the middle
            // one to the origin.
            int numActiveItems = Mathf.Min(m_numDisplayItems, m_children.Count);

            if (m_direction == Direction.Horizontal)
            {
                contentPosition.x = -(m_itemSize + m_itemPadding) * (numActiveItems - 1) / 2f;
            }
            else if (m_direction == Direction.Vertical)
            {
                contentPosition.y = (m_itemSize + m_itemPadding) * (numActiveItems - 1) / 2f;
            }
        }
        else
        {
            // The middle slot of the window is placed at the origin, e.g. lower bound 2 with 5
            // slots gives index 4 and x = -480 at 120 per step; with an even slot count, integer
            // division leaves the window half a step off centre.
            int offsetIndex = m_lowerBound + m_numDisplayItems / 2;

            if (m_direction == Direction.Horizontal)
            {
                contentPosition.x = -offsetIndex * (m_itemSize + m_itemPadding);
            }
            else if (m_direction == Direction.Vertical)
            {
                contentPosition.y = offsetIndex * (m_itemSize + m_itemPadding);
            }
        }
        ContentTransform.localPosition = contentPosition;

        // Applies the stored index again, so the bounds are checked against the rebuilt list.
        ScrollToItem(m_currentIndex);
    }

    public void ScrollToItem(int a_index)
    {
        a_index = Mathf.Clamp(a_index, 0, m_children.Count - 1);

        if (CanScroll)
        {
            bool scroll = false;
            // The window moves by only one step per call, however far outside it the index lies,
            // e.g. index 9 with window 2..6 yields 3..7, leaving item 9 still out of view.
            if (a_index < m_lowerBound)
            {
                scroll = true;
                m_upperBound--;
                m_lowerBound--;
            }
            else if (a_index > m_upperBound)
            {
                scroll = true;
                m_upperBound++;
                m_lowerBound++;
            }

            int offsetIndex = m_lowerBound + m_numDisplayItems / 2;

            if (scroll)
            {
                if (m_tween != null)
                {
                    m_tween.destroy();
                }

                Vector3 contentPosition = ContentTransform.localPosition;
                if (m_direction == Direction.Horizontal)
                {
                    contentPosition.x = -offsetIndex * (m_itemSize + m_itemPadding);
                }
                else if (m_direction == Direction.Vertical)
                {
                    contentPosition.y = offsetIndex * (m_itemSize + m_itemPadding);
                }
                
                // Tweens the content to the new position over m_scrollSpeed seconds.
                m_tween = Go.to(ContentTransform, m_scrollSpeed,
                    new GoTweenConfig().localPosition(contentPosition, false));
            }
        }

        // The index is stored even when the window did not move or the list cannot scroll.
        m_currentIndex = a_index;
    }
    #endregion
}
