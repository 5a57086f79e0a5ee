using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Base of the tasks that change the value an agent carries; each kind says how in OnExecute.
/// </summary>
public abstract class ModifyValueTypeAgentTask<T> : ActionTask<T>
	where T : Component
{
}
