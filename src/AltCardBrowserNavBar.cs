/*
 * Drives the page and bookmark buttons of a nav bar attached to an AltCardBrowser. SetBrowser
 * clears old state, moves the browser event subscriptions to the new browser, gathers bookmarks
 * for its cards and fills the buttons once. After that, page changes and card hovers pick a focus
 * card, which updates the current bookmark index and rebuilds the actions in both control sets.
 * Input presses arrive from UIInputManager while the component is enabled and the bar is showing.
 * Each button action moves the browser through GoTo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AltCardBrowserNavBar : NavBar<AltCardBrowserNavBarControlSet>
{
	#region Variables

	AltCardBrowser m_browser;
	/// <summary>
	/// Bookmarks for the browser's cards. It is left empty unless more than one was found, so a
	/// single bookmark never enables the bookmark buttons.
	/// </summary>
	List<ICardBookmark> m_bookmarks = new List<ICardBookmark>();
	/// <summary>
	/// Position in m_bookmarks of the bookmark that matches the focus card, or -1 before any match.
	/// UpdateBookmarkIndex leaves it unchanged when no bookmark matches.
	/// </summary>
	int m_bookmarkIndex = -1;

	#endregion

	public AltCardBrowserNavBar()
	{
	}

	/// <summary>
	/// Adds a browser requirement on top of the base rule. With no browser attached the bar is not
	/// needed, even if it has a title or active buttons.
	/// </summary>
	protected override bool IsNeeded
	{
		get
		{
			if (!base.IsNeeded)
				return false;

			if (m_browser != null)
				return true;

			return false;
		}
	}

	public void SetBrowser(AltCardBrowser a_browser)
	{
		// The reset comes first, so stale bookmarks and button actions from the previous browser
		// are gone even when the new browser is null.
		m_bookmarkIndex = -1;
		m_bookmarks.Clear();
		foreach (AltCardBrowserNavBarControlSet set in ControlSets)
			set.ClearButtons();

		if (m_browser != null)
		{
			// Unhook from the old browser so its events stop rebuilding this bar.
			m_browser.OnPageCardHovered -= OnBrowserPageCardHovered;
			m_browser.OnChangePageIndex -= OnBrowserIndexChanged;
		}

		m_browser = a_browser;

		if (m_browser != null)
		{
			m_browser.OnPageCardHovered += OnBrowserPageCardHovered;
			m_browser.OnChangePageIndex += OnBrowserIndexChanged;

			List<ICardBookmark> bookmarks = CardBookmarker.GetBookmarks(m_browser.Container.Cards);
			if (bookmarks.Count > 1)
				m_bookmarks = bookmarks;

			// Fills the buttons straight away from the current page start, rather than waiting for
			// the first page change event.
			OnBrowserIndexChanged(m_browser, m_browser.Layout.PageStartIndex);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		UIInputManager.OnInputButton += OnInputButton;
		UIInputManager.OnInputHold += OnInputHold;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		UIInputManager.OnInputButton -= OnInputButton;
		UIInputManager.OnInputHold -= OnInputHold;

	}

	/// <summary>
	/// Does nothing while the bar is hidden. Otherwise it fires every button in the active set that
	/// is bound to this input, passing a null selectable.
	/// </summary>
	private void OnInputButton(InputButton a_inputButton)
	{
		if (IsVisible == false)
			return;

		AltCardBrowserNavBarControlSet controlSet = ControlSet;
		if (controlSet == null)
			return;

		foreach (NavBarControl control in controlSet.AllControls)
		{
			NavBarButton button = control as NavBarButton;
			if (button == null)
				continue;

			if (button.CanPress(a_inputButton))
				button.OnSelected(null);
		}
	}

	/// <summary>
	/// A held input is handled exactly like a press.
	/// </summary>
	private void OnInputHold(InputButton a_inputButton)
	{
		OnInputButton(a_inputButton);
	}

	private void OnBrowserIndexChanged(AltCardBrowser a_browser, int a_index)
	{
		// The focus card defaults to the page centre, clamped to the card list. For example, start
		// 8 with centre offset 2 on 9 cards gives index 8. A hovered card from this same container
		// takes precedence.
		int index = Mathf.Clamp(m_browser.Layout.PageStartIndex + m_browser.Layout.PageCentreOffset, 0, m_browser.Container.Cards.Count - 1);
		Card card = a_browser.Container.Cards[index];
		UISelection selection = a_browser.Container.SelectableGroup.Selection;
		if (selection != null && selection.HoveredObject != null)
		{
			Card hoveredCard = selection.HoveredObject.GetComponent<Card>();
			if (hoveredCard != null && hoveredCard.Container == a_browser.Container)
				card = hoveredCard;
		}
		UpdateControls(card);
	}

	/// <summary>
	/// On hover-out, or when the card is null, this falls back to the page-centre card.
	/// </summary>
	private void OnBrowserPageCardHovered(CardContainer a_container, Card a_card, bool a_hover)
	{
		if (a_card != null && a_hover)
		{
			UpdateControls(a_card);
		}
		else
		{
			int index = Mathf.Clamp(m_browser.Layout.PageStartIndex + m_browser.Layout.PageCentreOffset, 0, m_browser.Container.Cards.Count - 1);
			UpdateControls(m_browser.Container.Cards[index]);
		}
	}

	/// <summary>
	/// The bookmark index must be updated before SetControlActions, because the bookmark buttons
	/// read titles at one step either side of it.
	/// </summary>
	private void UpdateControls(Card a_card)
	{
		UpdateBookmarkIndex(a_card);
		foreach (AltCardBrowserNavBarControlSet set in ControlSets)
			SetControlActions(set);
	}

	/// <summary>
	/// Null Data clears a button, so a direction with no possible move is emptied rather than
	/// keeping an old action.
	/// </summary>
	public void SetControlActions(AltCardBrowserNavBarControlSet a_controlSet)
	{
		// Counts a partial last page as a page. For example, 10 cards at page size 4 give 3.
		int pageCount = Mathf.CeilToInt((float)m_browser.Container.Cards.Count / (float)m_browser.Layout.PageSize);

		if (a_controlSet.PrevPageButton != null)
		{
			NavBarButton.Data prevPageData = null;
			if (pageCount > 1)
			{
				if (CanGoToPrevPage() == true)
					prevPageData = new NavBarButton.Data() { Action = s => { PrevPage(); } };
			}
			a_controlSet.PrevPageButton.Set(prevPageData);
		}

		if (a_controlSet.NextPageButton != null)
		{
			NavBarButton.Data nextPageData = null;
			if (pageCount > 1)
			{
				if (CanGoToNextPage() == true)
					nextPageData = new NavBarButton.Data() { Action = s => { NextPage(); } };
			}
			a_controlSet.NextPageButton.Set(nextPageData);
		}

		if (a_controlSet.PrevBookmarkButton != null)
		{
			NavBarButton.Data prevBookmarkData = null;
			// Bookmark buttons need at least two bookmarks and more than one page. The text is the
			// title of the bookmark one step back.
			if (m_bookmarks.Count > 1 && pageCount > 1)
			{
				if (CanGoToPrevBookmark() == true)
					prevBookmarkData = new NavBarButton.Data() { Text = m_bookmarks[m_bookmarkIndex-1].Title, Action = s => { PrevBookmark(); } };
			}
			a_controlSet.PrevBookmarkButton.Set(prevBookmarkData);
		}

		if (a_controlSet.NextBookmarkButton != null)
		{
			NavBarButton.Data nextBookmarkData = null;
			if (m_bookmarks.Count > 1 && pageCount > 1)
			{
				if (CanGoToNextBookmark() == true)
					nextBookmarkData = new NavBarButton.Data() { Text = m_bookmarks[m_bookmarkIndex + 1].Title, Action = s => { NextBookmark(); } };
			}
			a_controlSet.NextBookmarkButton.Set(nextBookmarkData);
		}
	}

	/// <summary>
	/// Steps back one page, not below 0. For example, start 3 with page size 4 gives 0.
	/// </summary>
	private int GetPrevPageIndex()
	{
		return Mathf.Max(0, m_browser.Layout.PageStartIndex - m_browser.Layout.PageSize);
	}

	private bool CanGoToPrevPage()
	{
		return m_browser != null && m_browser.Layout.PageStartIndex > 0;
	}

	private void PrevPage()
	{
		if (CanGoToPrevPage() == false)
			return;

		m_browser.GoTo(GetPrevPageIndex());
	}

	/// <summary>
	/// Steps forward one page, capped so the last page is full. For example, 10 cards at size 4
	/// from start 4 give min(6, 8) = 6.
	/// </summary>
	private int GetNextPageIndex()
	{
		int maxIndex = m_browser.Container.Cards.Count - m_browser.Layout.PageSize;
		return Mathf.Min(maxIndex, m_browser.Layout.PageStartIndex + m_browser.Layout.PageSize);
	}

	private bool CanGoToNextPage()
	{
		return m_browser != null && m_browser.Layout.PageStartIndex < (m_browser.Container.Cards.Count - m_browser.Layout.PageSize); 
	}

	private void NextPage()
	{
		if (CanGoToNextPage() == false)
			return;

		m_browser.GoTo(GetNextPageIndex());
	}

	/// <summary>
	/// The first bookmark whose Evaluate accepts the card wins, so list order decides ties.
	/// </summary>
	private void UpdateBookmarkIndex(Card a_card)
	{
		for (int i = 0; i < m_bookmarks.Count; ++i)
		{
			ICardBookmark bookmark = m_bookmarks[i];
			if (bookmark.Evaluate(a_card) == true)
			{
				SetBookmarkIndex(i);
				break;
			}
		}
	}

	private void SetBookmarkIndex(int a_index)
	{
		m_bookmarkIndex = a_index;
	}

	private bool CanGoToPrevBookmark()
	{
		return m_bookmarks.Count > 0 && m_bookmarkIndex > 0;
	}

	private void PrevBookmark()
	{
		if (CanGoToPrevBookmark() == false)
			return;

		GoToBookmark(m_bookmarkIndex - 1);
	}

	private bool CanGoToNextBookmark()
	{
		// An index of -1 also passes this check, so before any match, Next goes to bookmark 0.
		return m_bookmarks.Count > 0 && m_bookmarkIndex < (m_bookmarks.Count - 1);
	}

	private void NextBookmark()
	{
		if (CanGoToNextBookmark() == false)
			return;

		GoToBookmark(m_bookmarkIndex + 1);
	}

	private void GoToBookmark(int a_index)
	{
		ICardBookmark bookmark = m_bookmarks[a_index];
		// Puts the bookmarked card at the page centre, clamped to a valid page start. For example,
		// bookmark 5, offset 2, 10 cards at size 4 give clamp(3, 0, 6) = 3.
		int destinationIndex = Mathf.Clamp(bookmark.Index - m_browser.Layout.PageCentreOffset, 0, (m_browser.Container.Cards.Count - m_browser.Layout.PageSize));
		m_browser.GoTo(destinationIndex);
	}
}
