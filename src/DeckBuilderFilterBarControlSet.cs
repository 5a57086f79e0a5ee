/*
 * Holds the left and right nav buttons that the filter bar binds to Prev and Next, and yields both
 * from AllControls so the nav bar base can walk every control.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckBuilderFilterBarControlSet : NavBarControlSet
{
    [SerializeField] private NavBarButton m_leftButton = null;
    [SerializeField] private NavBarButton m_rightButton = null;

    public NavBarButton LeftButton { get { return m_leftButton; } }
    public NavBarButton RightButton { get { return m_rightButton; } }

    public override IEnumerable<NavBarControl> AllControls
    {
        get
        {
            yield return m_leftButton;
            yield return m_rightButton;
        }
    }
}
