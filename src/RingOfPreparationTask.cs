/*
 * Lets the player step through the wheel's card segments, highlighting one at a time, until they
 * cancel. A selectable created at runtime joins the wheel's group and becomes its default, and the
 * old default is saved so it can be restored on cancel. Left and right input move the selected
 * index around the wheel with wrap-around. Each change removes the old card's highlight, focuses
 * the new card and turns the wheel to it. Cancelling clears the selection, restores the default,
 * blocks the group and ends; OnStop removes and destroys the selectable.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Bespoke")]
[Name("Ring of Preparation")]
public class RingOfPreparationTask : ActionTask
{
	private UISelectable	m_selectable;
	private UISelectable m_oldDefaultSelectable;

	[SerializeField]
	[HideInInspector]
	public StringLink m_title = new StringLink();

	[SerializeField]
	[HideInInspector]
	public StringLink m_cancel = new StringLink();

	private WheelOfFortune Wheel
	{
		get
		{
			return DeckManager.Instance.WheelSpinContainer.GetComponent<WheelOfFortune>();
		}
	}

	/// <summary>
	/// -1 means that no segment is selected. The setter skips both the pop and the push for -1, so
	/// each pushed highlight is popped exactly once.
	/// </summary>
	private int m_selectedIndex = -1;
	private int SelectedIndex
	{
		set
		{
			WheelOfFortune wheel= Wheel;
			if (m_selectedIndex != -1)
			{
				WheelOfFortune.CardSegment oldSegment = wheel.Segments[m_selectedIndex];
				oldSegment.card.PopHighlight();
			}

			m_selectedIndex = value;

			if (m_selectedIndex != -1)
			{
				WheelOfFortune.CardSegment newSegment = wheel.Segments[m_selectedIndex];
				newSegment.card.PushHighlight(Card.HighlightType.Focus);

				wheel.GoToSegment(m_selectedIndex);
			}
		}
	}

	protected override void OnExecute()
	{
		GameObject	gameObject = new GameObject("Ring of Preparation's Selectable");
		m_selectable = gameObject.AddComponent<UISelectable>();
		m_selectable.ContextStringLibrary = (ownerSystem as IStringLibraryOwner).StringLibrary;
		m_selectable.TitleContextText = m_title;
		m_selectable.CancelContextText = m_cancel;
		m_selectable.InheritText = false;
		m_selectable.OnNavigateEvent += OnSelectableNavigate;
	
		UISelectableGroup selectableGroup = Wheel.SelectableGroup;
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

		SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
		navBar.ClearF3Button();
		
		// Select the first highlighted card.
		SelectedIndex = 0;
	}

	protected override void OnStop()
	{
		UISelectableGroup selectableGroup = Wheel.SelectableGroup;
		selectableGroup.Remove(m_selectable);
		ObjectUtils.Destroy(m_selectable);
		m_selectable = null;
	}

	private void OnCancelled(UISelectable a_selectable)
	{
		SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
		navBar.ClearF3Button();

		SelectedIndex = -1;
		
		UISelectableGroup selectableGroup = Wheel.SelectableGroup;
		selectableGroup.DefaultSelectable = m_oldDefaultSelectable;
		m_oldDefaultSelectable = null;
		UISelection.BlockSelection(selectableGroup);

		EndAction();
	}

	private void OnSelectableNavigate(InputButton a_inputButton)
	{
		int selectedIndex = m_selectedIndex;
		switch (a_inputButton)
		{
			// Left increases the index and Right decreases it; any other button leaves it
			// unchanged, so nothing happens.
			case InputButton.Left:
			{
				selectedIndex++;
				break;
			}
			case InputButton.Right:
			{
				selectedIndex--;
				break;
			}
		}

		if (selectedIndex != m_selectedIndex)
		{
			int segmentCount = Wheel.Segments.Count;
			// C# % keeps the sign of the dividend, so negative results are shifted up. With 5
			// segments, Right from 0 gives -1, -1 % 5 is -1, and 5 + -1 gives 4. Left from 4 gives
			// 5 % 5 = 0.
			selectedIndex %= segmentCount;
			if (selectedIndex < 0)
			{
				selectedIndex = segmentCount + selectedIndex;
			}
			
			SelectedIndex = selectedIndex;
		}
	}
}
