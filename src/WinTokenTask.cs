using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

/// <summary>
/// Causes the token owner that owns this token task to win a token depending on the current token level.
/// This task will only be successful if executed under a tree controller that is a token owner/ ends
/// with a card representing such or the player is actually the parent of this task. Generally you might
/// want to using specifically a 'card LIST' node if you want to win tokens for each card in the list for instance.
/// </summary>
[Name("Win Tokens")]
public class WinTokenTask : ActionTask
{
	#region OVERRIDES
	#region  NODECANVAS IMPLEMENTATION

	/// <summary>
	/// See <see cref="NodeCanvas.Framework.ActionTask.OnExecute"/>
	/// </summary>
	protected override void OnExecute()
	{
		base.OnExecute();
		// The action stays running until the coroutine below calls EndAction.
		StartCoroutine(WinTokenBet());
	}

	private IEnumerator WinTokenBet()
	{
		// EndAction is reached only after TokenManager.WinBet has finished, so the tree waits for
		// the whole bet win.
		yield return StartCoroutine(TokenManager.Instance.WinBet());
		EndAction();
	}
	#endregion // NODECANVAS IMPLEMENTATION
	#endregion // OVERRIDES
}
