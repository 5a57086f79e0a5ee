/*
 * Base for trial context components; UpdateBBFields binds this object's BB parameter fields to the
 * IBlackboard on the same GameObject.
 */
using UnityEngine;

using NodeCanvas.Framework;

using Fentera.UI;

public abstract class TrialContext : MonoBehaviour
{
    protected TrialContext() {}

    public void UpdateBBFields()
    {
        BBParameter.SetBBFields(this, GetComponent<IBlackboard>(), null);
    }
}
