/*
 * Node action that sets the agent Spice's Complete flag to m_complete, which defaults to true, and
 * then ends at once.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Marks the owner Spice as complete.
/// </summary>
[Category("Spice")]
[Name("Complete Spice")]
public class CompleteSpiceTask : BaseSpiceTask
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<bool> m_complete = new BBParameter<bool>(true);

    #region ActionTask implementation
    protected override string info
    {
        get { return string.Format("Set {0} complete to {1}", agentInfo, m_complete.value); }
    }

	protected override void OnExecute()
    {
		Spice spice = SpiceAgent;
		// The parameter is read when the node runs, so a blackboard-bound value takes effect as it
		// stands at that moment.
		spice.Complete = m_complete.value;
		EndAction();
	}
    #endregion
}
