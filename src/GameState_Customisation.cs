/*
 * Plays the scene customisation sequence through the serialized helper, then switches to
 * GameState_Customisation_Out once that coroutine finishes.
 */
using System.Collections;
using UnityEngine;

public class GameState_Customisation : GameState
{
    [SerializeField]
    private CustomisationHelper    m_CustomisationHelper = null;

    protected override void OnEnter()
    {
        Debug.Log("GameState_Customisation.OnEnter");

        StartCoroutine(DoCustomisation());
    }

    protected override void OnExit()
    {
        Debug.Log("GameState_Customisation.OnExit");
    }

    private IEnumerator DoCustomisation()
    {
        yield return StartCoroutine(m_CustomisationHelper.DoSceneCustomisation());

        Game.Instance.SetActiveGameState<GameState_Customisation_Out>();
    }
}
