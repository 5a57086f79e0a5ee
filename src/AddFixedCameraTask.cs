/*
 * Behaviour-tree action that pushes the agent's FixedCamera onto the CardCamera singleton and
 * finishes only after the camera blend has been waited out. With no agent camera it ends at once.
 */
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Camera")]
[Name("Add Fixed Camera")]
public class AddFixedCameraTask : ActionTask<FixedCamera>
{
    // Task overrides

    protected override string info => string.Format("Add FixedCamera {0}", agentInfo);

    protected override void OnExecute()
    {
        FixedCamera fixedCamera = agentObject;

        if (fixedCamera != null)
            StartCoroutine(AddFixedCamera(fixedCamera));
        else
            OnBlendComplete();
    }

    // Private methods

    private IEnumerator AddFixedCamera(FixedCamera a_fixedCamera)
    {
        CardCamera cardCamera = CardCamera.Instance;
        cardCamera.Add(a_fixedCamera);

        // The action stays running until this nested coroutine completes, so the tree does not
        // move on mid-blend.
        yield return StartCoroutine(cardCamera.WaitForBlend());

        OnBlendComplete();
    }

    private void OnBlendComplete() => EndAction();
}
