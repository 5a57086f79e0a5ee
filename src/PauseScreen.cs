/*
 * Drives the main pause screen. Awake sends each button's select to its own handler, its cancel to
 * resume and its hover to the item-selected callback, and subscribes to the parent Menu's
 * transition start. Showing pauses a playing level, focuses the selectable group and enables
 * forfeit only when allowed; hiding clears selection and returns a paused level to play. Most
 * handlers change the pause-menu manager's state. Forfeit and switch-user open confirmation
 * dialogues whose first option runs the action.
 */
using System;
using UnityEngine;

public class PauseScreen : PauseMenuController
{
	[SerializeField]
	private UISelectable m_resume;

	[SerializeField]
	private UISelectable m_controls;

	[SerializeField]
	private UISelectable m_consoleControls;

	[SerializeField]
	private UISelectable m_forfeit;

	[SerializeField]
	private UISelectable m_settings;

	[SerializeField]
	private UISelectable m_exit;

	[SerializeField]
	private UISelectable m_leaderboard;

	[SerializeField]
	private UISelectable m_switchUser;

	[SerializeField]
	private UISelectable m_help;

	[SerializeField]
	private UIGrid m_grid;

	[SerializeField]
	private UISelectableGroup m_selectableGroup;

	[SerializeField]
	private Dialogue m_forfeitErrorDialoguePrefab;

	[SerializeField]
	private Dialogue m_forfeitPromptDialoguePrefab;

	[SerializeField]
	private Dialogue m_switchUserDialoguePrefab;

	[SerializeField]
	private Dialogue m_quitDialoguePrefab;

	private Action<UISelectable, bool> m_onControlSelected;

	private Action<UISelectable, bool> m_onPauseMenuItemSelected;

	/// <summary>
	/// Found by walking up from this transform on every access, not cached.
	/// </summary>
	private Menu Menu
	{
		get
		{
			return ObjectUtils.GetParent<Menu>(base.transform);
		}
	}

	/// <summary>
	/// Read from this object each time, so it can be a different group from the serialized
	/// m_selectableGroup that OnTransitionStart focuses.
	/// </summary>
	public override UISelectableGroup SelectableGroup
	{
		get
		{
			return GetComponent<UISelectableGroup>();
		}
	}

	public override Action<UISelectable, bool> OnControlItemSelected
	{
		get
		{
			return m_onControlSelected;
		}
		set
		{
			m_onControlSelected = value;
		}
	}

	public override Action<UISelectable, bool> OnPauseMenuItemSelected
	{
		get
		{
			return m_onPauseMenuItemSelected;
		}
		set
		{
			m_onPauseMenuItemSelected = value;
		}
	}

	/// <summary>
	/// Forfeit needs a chosen player with save data, a map or level state, and the inventory closed.
	/// </summary>
	private bool CanForfeit
	{
		get
		{
			if (ProfileManager.Instance.Profile == null || ProfileManager.Instance.Profile.SaveData == null)
			{
				return false;
			}
			// Only map, level play and level pause pass; a level in play has already been switched
			// to pause by OnTransitionStart before this is read.
			if (!(Game.Instance.ActiveGameState is GameState_Map) && !(Game.Instance.ActiveGameState is GameState_Level_Play) && !(Game.Instance.ActiveGameState is GameState_Level_Pause))
			{
				return false;
			}
			if (!(UIInventory.Instance.ActiveState is UIInventoryState_Closed))
			{
				return false;
			}
			return true;
		}
	}

	public void Awake()
	{
		m_resume.SelectAction = delegate
		{
			OnResume();
		};
		// Cancel resumes on every button, so backing out from any entry closes the pause menu.
		m_resume.CancelAction = delegate
		{
			OnResume();
		};
		// All hover changes go through OnItemSelected, which tolerates an unset callback.
		m_resume.OnHoverEvent += OnItemSelected;
		m_controls.SelectAction = delegate
		{
			OnControls();
		};
		m_controls.CancelAction = delegate
		{
			OnResume();
		};
		m_controls.OnHoverEvent += OnItemSelected;
		m_consoleControls.SelectAction = delegate
		{
			OnConsoleControls();
		};
		m_consoleControls.CancelAction = delegate
		{
			OnResume();
		};
		m_consoleControls.OnHoverEvent += OnItemSelected;
		m_forfeit.SelectAction = delegate
		{
			OnForfeit();
		};
		m_forfeit.CancelAction = delegate
		{
			OnResume();
		};
		m_forfeit.OnHoverEvent += OnItemSelected;
		m_settings.SelectAction = delegate
		{
			OnSettings();
		};
		m_settings.CancelAction = delegate
		{
			OnResume();
		};
		m_settings.OnHoverEvent += OnItemSelected;
		m_exit.SelectAction = delegate
		{
			OnExit();
		};
		m_exit.CancelAction = delegate
		{
			OnResume();
		};
		m_exit.OnHoverEvent += OnItemSelected;
		m_leaderboard.SelectAction = delegate
		{
			OnLeaderboard();
		};
		m_leaderboard.CancelAction = delegate
		{
			OnResume();
		};
		m_leaderboard.OnHoverEvent += OnItemSelected;
		m_switchUser.SelectAction = delegate
		{
			OnSwitchUser();
		};
		m_switchUser.CancelAction = delegate
		{
			OnResume();
		};
		m_switchUser.OnHoverEvent += OnItemSelected;
		m_help.SelectAction = delegate
		{
			OnHelp();
		};
		m_help.CancelAction = delegate
		{
			OnResume();
		};
		m_help.OnHoverEvent += OnItemSelected;
		Menu menu = Menu;
		// Combined into the existing multicast handler, so earlier subscribers on the menu keep
		// running.
		menu.OnTransitionStart = (Menu.OnMenuTransitionHandler)Delegate.Combine(menu.OnTransitionStart, new Menu.OnMenuTransitionHandler(OnTransitionStart));
	}

	public void OnTransitionStart(Menu a_menu, bool a_showing)
	{
		if (a_showing)
		{
			// Only a playing level is paused; map and other states are left as they are.
			if (Game.Instance.ActiveGameState is GameState_Level_Play)
			{
				Game.Instance.SetActiveGameState<GameState_Level_Pause>();
			}
			UISelection.UnlockGroup(m_selectableGroup);
			UISelection.TrySetGroup(m_selectableGroup, false);
			// Runs after the pause switch above, so a playing level counts as paused here. It is
			// re-checked on each show because profile, game state and inventory can change between
			// openings.
			EnableButton(m_forfeit, CanForfeit);
		}
		else
		{
			UISelection.UnlockGroup(m_selectableGroup);
			UISelection.TryClearHover(m_selectableGroup);
			UISelection.TryClearGroup(m_selectableGroup);
			// Only a level paused by this screen, or otherwise paused, returns to play; other
			// states stay put.
			if (Game.Instance.ActiveGameState is GameState_Level_Pause)
			{
				Game.Instance.SetActiveGameState<GameState_Level_Play>();
			}
		}
	}

	/// <summary>
	/// Runs from the forfeit prompt's first option: closes the dialogue, closes the pause menu,
	/// then forfeits.
	/// </summary>
	private void Forfeit(Dialogue a_dialogue)
	{
		a_dialogue.Close();
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.None);
		Game.Instance.Forfeit();
	}

	/// <summary>
	/// Same order as Forfeit, but ends by clearing the scene instead.
	/// </summary>
	private void SwitchUser(Dialogue a_dialogue)
	{
		a_dialogue.Close();
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.None);
		Game.Instance.ClearScene();
	}

	private void OnResume()
	{
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.None);
	}

	private void OnControls()
	{
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.Controls_Bindings);
	}

	private void OnConsoleControls()
	{
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.Controls_Console);
	}

	private void OnForfeit()
	{
		// On the map, forfeit is refused with an error dialogue whenever the current selection
		// group is not the map's own group.
		if (Game.Instance.ActiveGameState is GameState_Map && Map.Instance.SelectableGroup.Selection.SelectedGroup != Map.Instance.SelectableGroup)
		{
			Dialogue.Show(m_forfeitErrorDialoguePrefab);
			return;
		}
		Dialogue dialogue = Dialogue.Show(m_forfeitPromptDialoguePrefab);
		// Only option 0 gets an action; the captured local lets the callback close this exact
		// dialogue.
		dialogue.SetOptionAction(0, delegate
		{
			Forfeit(dialogue);
		});
		// The voice line fires when the prompt opens, before the player confirms.
		Voice.Instance.PostTrigger(Voice.Trigger.Forfeit, new object[0]);
	}

	private void OnSettings()
	{
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.Audio);
	}

	private void OnSwitchUser()
	{
		Dialogue dialogue = Dialogue.Show(m_switchUserDialoguePrefab);
		dialogue.SetOptionAction(0, delegate
		{
			SwitchUser(dialogue);
		});
	}

	private void OnHelp()
	{
	}

	/// <summary>
	/// Closes the pause menu before restarting the game.
	/// </summary>
	private void OnExit()
	{
		MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.None);
		Game.Instance.Restart();
	}

	private void OnLeaderboard()
	{
		// Opens a fixed leaderboard page in the Steam overlay.
		SteamManager.m_instance.ShowURLInOverlay("http://steamcommunity.com/stats/456670/leaderboards/516029");
	}

	private void OnItemSelected(UISelectable a_selectable, bool a_selected)
	{
		if (m_onPauseMenuItemSelected != null)
		{
			m_onPauseMenuItemSelected(a_selectable, a_selected);
		}
	}

	/// <summary>
	/// Sets the UISelectable and every UIButton on the object together, so selection and button
	/// state both follow a_tf.
	/// </summary>
	private void EnableButton(UISelectable a_button, bool a_tf)
	{
		a_button.enabled = a_tf;
		UIButton[] components = a_button.GetComponents<UIButton>();
		foreach (UIButton uIButton in components)
		{
			uIButton.isEnabled = a_tf;
		}
	}
}
