/*
 * Removes the agent's fixed camera from the card camera, waits for the camera blend to finish, and
 * only then ends the action. With no agent, it ends immediately through the same completion
 * method.
 */
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Camera")]
[Name("Remove Fixed Camera")]
public class RemoveFixedCameraTask : ActionTask<FixedCamera>
{
    protected override string info
    {
        get
        {
            return "Remove FixedCamera " + agentInfo;
        }
    }

    protected override void OnExecute()
    {
        FixedCamera camera = agentObject;
        if (camera != null)
        {
            StartCoroutine(RemoveFixedCamera(camera));
        }
        else
        {
            OnBlendComplete();
        }
    }

    /// <summary>
    /// The action stays running across frames while the blend coroutine is awaited. It ends only
    /// when the blend completes.
    /// </summary>
    private IEnumerator RemoveFixedCamera(FixedCamera a_fixedCamera)
    {
        CardCamera cardCamera = CardCamera.Instance;
        cardCamera.Remove(a_fixedCamera);
        yield return StartCoroutine(cardCamera.WaitForBlend());
        OnBlendComplete();
    }

    private void OnBlendComplete()
    {
        EndAction();
    }
}
