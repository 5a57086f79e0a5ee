/*
 * Pushes the demo-end menu and wires its default selectable so it destroys pending tokens and
 * restarts the game. On exit, it pops all Primary menus.
 */
using UnityEngine;

public class GameState_DemoEnd : GameState
{
	[SerializeField]
	private Menu m_demoEndMenu = null;

	protected override void OnEnter()
	{
		MenuManager.Instance.Push(this.m_demoEndMenu);

		UISelectableGroup selectableGroup = this.GetComponent<UISelectableGroup>();
		selectableGroup.DefaultSelectable.SelectAction = s =>
		{
			Continue();
		};

		// The group is unlocked so TrySetGroup can take it, and relocked only if that succeeds.
		UISelection.UnlockGroup(selectableGroup);

		if (UISelection.TrySetGroup(selectableGroup))
		{
			UISelection.LockGroup(selectableGroup);
		}
	}

	protected override void OnExit()
	{
		MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
	}

	void Continue()
	{
		TokenManager.Instance.DestroyPending();
		Game.Instance.Restart();
	}
}
