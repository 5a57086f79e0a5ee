/*
 * Shows at most one end-of-run state's menu: PushEndMenu fills that menu with the challenge's
 * end-run context, records the state, and retries the push every frame until the menu manager
 * accepts it; Clear allows another push.
 */
using System.Collections;
using UnityEngine;

public class EndRunMenuManager : MonoBehaviour
{
	private IEndRunGameState m_current;

	public IEndRunGameState Current
	{
		get { return m_current; }
	}

	public IEnumerator PushEndMenu(IEndRunGameState a_gameState)
	{
		if (m_current == null)
		{
			EndRunMenu menu = a_gameState.GetEndRunMenu();
			if (menu != null)
			{
				EndRunMenu.Context context = Challenge.Instance.GetEndRunContext(Player.Instance.EndRunType, Player.Instance.DeathType);
				menu.Set(context);
				m_current = a_gameState;
				while (!MenuManager.Instance.Push(menu.Menu))
				{
					yield return null;
				}
			}
			else
			{
				// The default menu path leaves Current null, so a later call can still push an end
				// menu.
				if (a_gameState.DefaultMenu != null)
				{
					while (!MenuManager.Instance.Push(a_gameState.DefaultMenu))
					{
						yield return null;
					}
				}
			}
		}
	}

	public void Clear()
	{
		m_current = null;
	}
}
