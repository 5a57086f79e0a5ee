/*
 * Base for pause sub-menus that fill a grid with sprite-label buttons, link them for up/down
 * navigation and focus them when shown. Subclasses hook in through InitInternal, OnShow,
 * OnGridFocus and OnMenuClose, and add entries with AddButton before InitialiseSelection links
 * them. Show runs one-time setup, then either starts a focus coroutine or clears content and
 * selection. Cancel on any button calls Back, which clears content and raises OnBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseSubMenu : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_grid;

	[SerializeField]
	private SpriteLabelButton m_buttonPrefab;

	[SerializeField]
	private UISelectableGroup m_selectableGroup;

	[SerializeField]
	private UISelectableGroup m_gridSelectableGroup;

	[SerializeField]
	private PauseMenuContents m_menuContents;

	[SerializeField]
	private StringLink m_subHeading;

	private bool m_initialised;

	protected List<SpriteLabelButton> m_buttons = new List<SpriteLabelButton>();

	public UISelectableGroup SelectableGroup
	{
		get
		{
			return m_selectableGroup;
		}
	}

	public UISelectableGroup GridSelectableGroup
	{
		get
		{
			return m_gridSelectableGroup;
		}
	}

	public PauseMenuContents MenuContents
	{
		get
		{
			return m_menuContents;
		}
	}

	public StringLink Subheading
	{
		get
		{
			return m_subHeading;
		}
	}

	public event Action<PauseSubMenu> OnBack;

	/// <summary>
	/// Runs once, on the first Show: the contents' back event is subscribed and InitInternal is
	/// called after the flag is set.
	/// </summary>
	private void Init()
	{
		if (!m_initialised)
		{
			if (m_menuContents != null)
			{
				m_menuContents.OnBack += HandleOnBack;
			}
			m_initialised = true;
			InitInternal();
		}
	}

	protected virtual void InitInternal()
	{
	}

	/// <summary>
	/// When the contents panel backs out, focus returns to this sub-menu's grid.
	/// </summary>
	private void HandleOnBack()
	{
		StartCoroutine(FocusSelection());
	}

	protected SpriteLabelButton AddButton(string a_title, string a_description, string a_sprite)
	{
		SpriteLabelButton spriteLabelButton = UnityEngine.Object.Instantiate(m_buttonPrefab);
		// Passing false keeps local layout relative to the grid; Reposition then lays the new
		// entry out at once.
		spriteLabelButton.transform.SetParent(m_grid.transform, false);
		spriteLabelButton.SetText(a_title, a_description);
		spriteLabelButton.IconSprite.spriteName = a_sprite;
		m_grid.Reposition();
		m_buttons.Add(spriteLabelButton);
		return spriteLabelButton;
	}

	/// <summary>
	/// Links buttons in list order and wraps the last to the first. For A, B, C: A down to B, B
	/// down to C, C down to A, with up the reverse. A single button gets no links. Each call adds
	/// every selectable to the grid group again.
	/// </summary>
	public void InitialiseSelection()
	{
		if (m_buttons.Count == 0)
		{
			return;
		}
		UISelectable uISelectable = null;
		for (int i = 0; i < m_buttons.Count; i++)
		{
			SpriteLabelButton spriteLabelButton = m_buttons[i];
			m_gridSelectableGroup.Add(spriteLabelButton.Selectable);
			spriteLabelButton.Selectable.CancelAction = Back;
			if (uISelectable != null)
			{
				uISelectable.selectOnDown = spriteLabelButton.Selectable;
				spriteLabelButton.Selectable.selectOnUp = uISelectable;
			}
			uISelectable = spriteLabelButton.Selectable;
		}
		if (uISelectable != null && m_buttons.Count > 1)
		{
			SpriteLabelButton spriteLabelButton2 = m_buttons[0];
			uISelectable.selectOnDown = spriteLabelButton2.Selectable;
			spriteLabelButton2.Selectable.selectOnUp = uISelectable;
		}
		if (m_buttons.Count > 0)
		{
			m_gridSelectableGroup.DefaultSelectable = m_buttons[0].Selectable;
		}
	}

	public void Show(bool a_show)
	{
		Init();
		// Activation comes before StartCoroutine, since Unity cannot start coroutines on an
		// inactive object.
		base.gameObject.SetActive(a_show);
		UISelection.UnlockGroup(m_selectableGroup);
		if (a_show)
		{
			StartCoroutine(FocusSelection());
		}
		else
		{
			MenuContents.ClearContent();
			UISelection.TryClearGroup(m_selectableGroup);
		}
		OnShow(a_show);
	}

	public void RefreshSelection()
	{
		UISelection.UnlockGroup(m_selectableGroup);
		StartCoroutine(FocusSelection());
	}

	protected virtual void OnShow(bool a_show)
	{
	}

	public virtual IEnumerator OnMenuClose()
	{
		yield return null;
	}

	public virtual void Back(UISelectable a_selectable)
	{
		MenuContents.ClearContent();
		if (this.OnBack != null)
		{
			this.OnBack(this);
		}
	}

	/// <summary>
	/// Waits for the subclass's OnGridFocus, then locks the outer group only if the grid group
	/// actually took focus.
	/// </summary>
	private IEnumerator FocusSelection()
	{
		yield return StartCoroutine(OnGridFocus());
		if (UISelection.TrySetGroup(m_gridSelectableGroup, false))
		{
			UISelection.LockGroup(m_selectableGroup, m_selectableGroup);
		}
	}

	/// <summary>
	/// By default waits one frame before focus is attempted.
	/// </summary>
	protected virtual IEnumerator OnGridFocus()
	{
		yield return null;
	}
}
