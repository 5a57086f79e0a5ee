/*
 * Holds the four card browser nav buttons (previous/next page and previous/next bookmark) as
 * serialized fields exposed through properties. AllControls and ClearButtons walk only the buttons
 * that are assigned, so an unset field is skipped rather than dereferenced.
 */
using System.Collections.Generic;
using UnityEngine;

public class AltCardBrowserNavBarControlSet : NavBarControlSet
{
	#region Variables

	[SerializeField] NavBarButton m_leftButton;
	[SerializeField] NavBarButton m_rightButton;
	[SerializeField] NavBarButton m_bookmarkLeftButton;
	[SerializeField] NavBarButton m_bookmarkRightButton;

	#endregion

	public AltCardBrowserNavBarControlSet()
	{

	}

	public NavBarButton PrevPageButton
	{
		get { return m_leftButton; }
	}

	public NavBarButton NextPageButton
	{
		get { return m_rightButton; }
	}
	
	public NavBarButton PrevBookmarkButton
	{
		get { return m_bookmarkLeftButton; }
	}

	public NavBarButton NextBookmarkButton
	{
		get { return m_bookmarkRightButton; }
	}
	
	private IEnumerable<NavBarButton> AllButtons
	{
		get
		{
			if (m_leftButton != null)
				yield return m_leftButton;

			if (m_rightButton != null)
				yield return m_rightButton;

			if (m_bookmarkLeftButton != null)
				yield return m_bookmarkLeftButton;

			if (m_bookmarkRightButton != null)
				yield return m_bookmarkRightButton;
		}
	}

	public override IEnumerable<NavBarControl> AllControls
	{
		get
		{
			foreach (NavBarButton button in AllButtons)
				yield return button;
		}
	}

	/// <summary>
	/// Empties every assigned button by passing null data, which drops its action, KM permission,
	/// alternate input and text.
	/// </summary>
	public void ClearButtons()
	{
		foreach (NavBarButton button in AllButtons)
			button.Set(null);
	}
}
