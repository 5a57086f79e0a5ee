/*
 * Base class for action tasks that show a scene through their own camera. On execute it pushes a
 * menu (the map menu by default), adds this task's camera to the shared card camera and can wait
 * for the blend. Subclasses call TransitionCameraOut when they finish. It looks ahead to the next
 * observable task, either the next action in the same action list or the first task on the branch
 * a condition node picks. The camera is kept or swapped on that basis, and the menu is popped only
 * when no camera follows.
 */
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Linq;

public abstract class ObservableTask : ActionTask
{
    public abstract ICameraProperties Camera { get; }

    protected virtual Menu Menu { get { return MenuManager.Instance.MapMenu; } }
    protected virtual bool YieldOnCamera { get { return true; } }

    /// <summary>
    /// Sealed, so subclasses change start-up behaviour by overriding Setup rather than OnExecute.
    /// </summary>
    protected sealed override void OnExecute()
    {
        base.OnExecute();
        StartCoroutine(Setup());
    }

    protected virtual IEnumerator Setup()
    {
        // Push the correct menu
        Menu desiredMenu = Menu;
        if (desiredMenu != null)
        {
            // A refused push is retried once per frame until the menu manager accepts it.
            while (!MenuManager.Instance.Push(desiredMenu))
            {
                yield return null;
            }
        }

        CardCamera cardCamera = CardCamera.Instance;
        cardCamera.Add(Camera);

        if (YieldOnCamera)
        {
            // When YieldOnCamera is false, Setup ends while the blend is still running.
            yield return StartCoroutine(cardCamera.WaitForBlend());
        }
    }

    protected IEnumerator TransitionCameraOut()
    {
        ObservableTask nextTask = null;
        ActionNode currentNode = node as ActionNode;
        if (currentNode != null)
        {
            ActionList currentActionList = currentNode.Action as ActionList;
            if (currentActionList != null)
            {
                // Example: at index 2 of a four-action list this checks action 3. At the last
                // index there is no lookahead here, and the condition-node search below is tried.
                int nextIndex = currentActionList.CurrentActionIndex + 1;
                if (nextIndex < currentActionList.actions.Count)
                {
                    nextTask = currentActionList.actions[nextIndex] as ObservableTask;
                }
            }
        }

        if (nextTask == null)
        {
            // This fallback can only find a task when the owning node is a ConditionNode, since
            // any other node casts to null.
            nextTask = GetNextObservableTask(node as ConditionNode);
        }

        ICameraProperties nextCamera = null;
        if (nextTask != null)
        {
            nextCamera = nextTask.Camera;
        }

        CardCamera cardCamera = CardCamera.Instance;
        // Reference comparison. When the next task uses the same camera object, nothing is removed
        // or added, so the view does not blend out and back.
        if (nextCamera != Camera)
        {
            cardCamera.Remove(Camera);

            if (nextCamera != null)
            {
                cardCamera.Add(nextCamera);
            }
        }

        yield return StartCoroutine(cardCamera.WaitForBlend());

        // The menu stays pushed whenever a following task supplies a camera, so that task inherits
        // it.
        if (nextCamera == null && Menu != null)
        {
            MenuManager menuManager = MenuManager.Instance;
            while (!menuManager.Pop(Menu.Priority))
            {
                yield return null;
            }

            MenuStack stack = menuManager.GetStack(Menu.Priority);
            // Waiting here lets the caller resume only after the menu stack finishes animating.
            while (stack.IsTransitioning)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Evaluates the condition with the owner's agent and blackboards to pick the branch that will
    /// run. It only does so for conditions with more than one out connection. An action list
    /// contributes its first action. A non-matching ConditionNode target is searched recursively,
    /// and a PageNode target ends the search with null.
    /// </summary>
    protected ObservableTask GetNextObservableTask(ConditionNode a_conditionNode)
    {
        if (a_conditionNode != null && a_conditionNode.outConnections.Count > 1)
        {
            int outConnectionIndex = a_conditionNode.GetOutConnectionIndex(ownerSystem.agent, ownerSystem.blackboard, ownerSystem.nestedBlackboards);
            if (outConnectionIndex >= 0)
            {
                Node nodeAtEdge = a_conditionNode.outConnections[outConnectionIndex].targetNode;
                ActionNode actionNode = nodeAtEdge as ActionNode;
                if (actionNode != null)
                {
                    ActionTask action = actionNode.Action;
                    if (action != null)
                    {
                        ActionList actionList = action as ActionList;
                        if (actionList != null)
                        {
                            if (actionList.actions.Count > 0)
                            {
                                action = actionList.actions[0];
                            }
                        }

                        ObservableTask observableTask = action as ObservableTask;
                        if (observableTask != null)
                        {
                            return observableTask;
                        }
                    }
                }

                
                if (!(nodeAtEdge is PageNode))
                {
                    return GetNextObservableTask(nodeAtEdge as ConditionNode);
                }
            }
        }

        return null;
    }
}
