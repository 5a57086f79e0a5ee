/*
 * Spends the challenge's eat amount of fuel one unit at a time and then plays the player's eat,
 * ending the action from its completion callback. If fuel is short, nothing is spent and the
 * action ends at once.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

/// <summary>
/// Consumes a stack of food if player has it
/// </summary>
[Category("Player")]
[Name("Eat")]
public class EatTask : ActionTask
{
    #region Ancestor

    protected override void OnExecute()
    {
        Player player = Player.Instance;
        int eatAmount = Challenge.Instance.EatAmount;

        // Example: eat amount 2 with 1 fuel skips eating entirely.
        if (player.Fuel.Get() >= eatAmount)
        {
            for (int i = 0; i < eatAmount; ++i)
            {
                player.UseFuel();
            }

            player.Eat(OnEatComplete);
        }
        else
        {
            OnEatComplete();
        }
    }

    #endregion //Ancestor

    #region Helper

    private void OnEatComplete()
    {
        EndAction();
    }

    #endregion //Helper
}
