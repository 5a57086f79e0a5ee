/*
 * Ends the current dungeon level and, when the dungeon supplies build data, loads the next one
 * before transitioning the camera out and ending the action. Setup runs the base setup first, then
 * calls Dungeon.EndLevel with OnEndLevel as the callback. OnEndLevel passes Complete to NextLevel,
 * or calls Complete directly when the build data is null. Complete starts a coroutine that waits
 * for TransitionCameraOut before EndAction. Keywords yields only Exit, and the wildcard slide time
 * is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Load the next level.
/// </summary>
[Name("Next Dungeon Level")]
[Category("Dungeon")]
public class NextDungeonLevelTask : ObservableTask, IKeywordOwner, ITransitionCardTask
{
    public delegate IEnumerator NextDungeonLevelDelegate();

    public override ICameraProperties Camera
    {
        get
        {
            return CardCamera.Instance.MapCamera;
        }
    }

    protected override IEnumerator Setup()
    {
        yield return StartCoroutine(base.Setup());

        Dungeon dungeon = Challenge.Instance.Dungeon;
        dungeon.EndLevel(OnEndLevel);
    }

    void OnEndLevel(Dungeon a_dungeon, Dungeon.MapLayoutBuildData a_mapLayoutBuildData)
    {
        if (a_mapLayoutBuildData != null)
        {
            a_dungeon.NextLevel(a_mapLayoutBuildData, Complete);
        }
        else
        {
            Complete();
        }
    }

    void Complete()
    {
        // End the task when the camera is done transitioning.
        StartCoroutine(EndObservableTask());
    }

    IEnumerator EndObservableTask()
    {
        yield return StartCoroutine(TransitionCameraOut());
        EndAction();
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Exit;
        }
    }

#region ITransitionCardTask Properties
    public float WildCardSlideSeconds
    {
        get { return 0f; }
    }
#endregion ITransitionCardTask Properties
}
