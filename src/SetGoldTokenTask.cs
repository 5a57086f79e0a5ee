using System.Collections;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// This sets the game state to if the player won after a gold challenge
/// Additionally, for a loss, it takes our token and plays a death animation
/// </summary>
[Name("Set Gold Challenge Token")]
[Category("Challenge")]
public class SetGoldTokenTask : NodeCanvas.Framework.ActionTask
{
    /// <summary>
    /// Converted to bool when read. False means the gold challenge was lost.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public NodeCanvas.Framework.BBParameter<bool> m_winToken = new NodeCanvas.Framework.BBParameter<bool>(false);

    protected override string info
    {
        get
        {
            return "Win Gold: " + m_winToken;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        StartCoroutine(UpdateTokenState());
    }

    private IEnumerator UpdateTokenState()
    {
        // The win flag is stored before any animation, so it is already set while the loss
        // animation plays.
        Challenge.Instance.WinGoldToken = m_winToken;

        // The loss animation plays only when the card can give tokens and the owner still has a
        // token instance.
        if (!m_winToken && Challenge.Instance.Card.CanGiveTokens)
        {
            if (Challenge.Instance.Card.TokenOwner.TokenInstance != null)
            {
                yield return StartCoroutine(TokenManager.Instance.PlayLoseBetAnimation(new System.Collections.Generic.List<Token> { Challenge.Instance.Card.TokenOwner.TokenInstance }, Challenge.Instance.Card));
            }
        }

        // Reached only after the animation coroutine finishes, so the graph waits for it.
        EndAction();
    }
}
