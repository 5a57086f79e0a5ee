/*
 * Runs a card's serialized NodeCanvas ActionTask and reports completion through a callback,
 * holding completion back until MinExecuteDuration has passed since Execute. The component stays
 * disabled except during a run, so Update polls the card processor and the minimum-duration wait
 * only then. The ActionTask is rebuilt from a JSON string, either on deserialization or lazily on
 * first access, depending on JSONSerializer.RuntimeOptimisations. It also acts as the task system
 * for its tasks, and derives keywords, activation effect names and the fortune task from the
 * action or the actions of an action list.
 */
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fortune : MonoBehaviour, ISerializationCallbackReceiver, ITaskSystem, IKeywordOwner, ITaskHolder, IStatModSource, ICardProcessorOwner, IStringLibraryProxy, IStringLibraryOwner, ICardTaskSystem
{
    /// <summary>
    /// When non-empty, GetActivateEffect returns this and ignores keywords and fortune type.
    /// </summary>
    [SerializeField]
    private string m_customEffect = string.Empty;

    [SerializeField]
    private ActionTask m_actionTask;
    public ActionTask ActionTask
    {
        get
        {
            // Lazy deserialization covers exactly the case OnAfterDeserialize skips. The result is
            // cached in m_actionTask, so parsing happens once.
            if (m_actionTask == null && !string.IsNullOrEmpty(m_actionTaskString)
                 && JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
            {
                m_actionTask = JSONSerializer.Deserialize<ActionTask>(m_actionTaskString);
            }

            return m_actionTask;
        }

        set
        {
            m_actionTask = value;
        }
    }

    [SerializeField, HideInInspector]
    private string m_actionTaskString;

    private float m_timeStarted;
    private System.Action m_callback;
    /// <summary>
    /// Set when the action finished before MinExecuteDuration. Update then completes the run once
    /// enough time has passed.
    /// </summary>
    private bool m_waitingForMinExecuteDuration;

    private CardProcessor m_cardProcessor = new CardProcessor();
    public CardProcessor CardProcessor { get { return m_cardProcessor; } }
    public StringLibrary StringLibrary { get { return this.GetComponent<StringLibrary>(); } }

    public IEnumerable<StringLibrary> ProxyStringLibraries
    {
        get { yield return FortuneStringLibrary.Instance; }
    }
    public Card Card { get { return GetComponent<Card>(); } }

    private float MinExecuteDuration { get { return 0.5f; } }

    private void Awake()
    {
        // Starts disabled so Update does nothing until Execute enables it; Complete disables it
        // again.
        enabled = false;
        SendTaskOwnerDefaults();
    }

    private void Update()
    {
        m_cardProcessor.Update();

        // Example: the action finishes at 0.2 s, and completion happens on the first frame at or
        // after 0.5 s.
        if (m_waitingForMinExecuteDuration && elapsedTime >= MinExecuteDuration)
        {
            OnExecuteComplete(true);
        }
    }

    public bool Execute(System.Action a_callback)
    {
        // A second Execute before completion restarts the timer and replaces the pending callback.
        enabled = true;

        m_timeStarted = Time.time;
        m_callback = a_callback;

        if (ActionTask != null)
        {
            if (ActionTask is NodeCanvas.Framework.Internal.MissingAction)
            {
                Debug.LogError("Card->ExecuteAction() - card (" + DebugUtils.GetGameObjectPathAndName(gameObject) + ") is trying to execute missing ActionTask (" + ActionTask.name + ")");
            }
            else
            {
                // Returns true only when a real action starts. A null or missing action completes
                // straight away through OnExecuteComplete, which still waits for the minimum
                // duration, and Execute returns false.
                ActionTask.ExecuteAction(Agent.Make(this as Component), OnExecuteComplete);
                return true;
            }
        }

        OnExecuteComplete(true);
        return false;
    }

    private void OnExecuteComplete(bool a_success)
    {
        // The success flag is ignored, so failed and successful actions complete the same way.
        if (elapsedTime >= MinExecuteDuration)
        {
            Complete();
        }
        else
        {
            m_waitingForMinExecuteDuration = true;
        }
    }

    private void Complete()
    {
        // The component is disabled and the flag cleared before the callback runs, and the
        // callback field is cleared afterwards.
        enabled = false;
        m_waitingForMinExecuteDuration = false;

        if (m_callback != null)
        {
            m_callback();
        }

        m_callback = null;
    }

    public string GetActivateEffect(FortuneCard.FortuneType a_fortuneType, bool a_useSmallEffect)
    {
        if (string.IsNullOrEmpty(m_customEffect) == false)
        {
            return m_customEffect;
        }

        string effect = string.Empty;

        // Only the first keyword counts. It comes from the ActionTask itself, or else from the
        // first action in a list that has keywords. An empty sequence yields the enum's default
        // value.
        Keyword keyword = Keywords.FirstOrDefault();

        // Any other keyword leaves the effect empty, so a Pain fortune then returns just the
        // suffix. Example: Gold, small, Pain gives trait_activate_gold_small_lose.
        switch (keyword)
        {
            case Keyword.Gold:
                effect = "trait_activate_gold" + (a_useSmallEffect ? "_small" : string.Empty);
                break;
            case Keyword.Food:
                effect = "trait_activate_food";
                break;
            case Keyword.Health:
                effect = "trait_activate_health";
                break;
            case Keyword.MaxHealth:
                effect = "trait_activate_maxhealth";
                break;
        }

        // add lose effect if fortune type is pain
        if (a_fortuneType == FortuneCard.FortuneType.Pain)
        {
            effect = effect + "_lose";
        }

        return effect;
    }

    public IFortuneTask GetIFortuneTask()
    {
        if (ActionTask == null)
        {
            return null;
        }

        ActionList actionList = ActionTask as ActionList;
        if (actionList != null)
        {
            // For a list, only its actions are searched and the first IFortuneTask found is
            // returned.
            ActionTask actionTask = actionList.actions.FirstOrDefault(t => t is IFortuneTask);
            if (actionTask != null)
            {
                return actionTask as IFortuneTask;
            }
        }
        else
        {
            IFortuneTask card = ActionTask as IFortuneTask;
            if (card != null)
            {
                return card;
            }
        }

        return null;
    }

    public void OnBeforeSerialize()
    {}

    public void OnAfterDeserialize()
    {
        if (string.IsNullOrEmpty(m_actionTaskString))
        {
            return;
        }

        // Deserialization is deferred to the ActionTask getter in this case.
        if (JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
        {
            return;
        }

        m_actionTask = JSONSerializer.Deserialize<ActionTask>(m_actionTaskString);
    }

    public Agent agent
    {
        get
        {
            // A new Agent is made on every access.
            return Agent.Make(this);
        }
    }

    public IBlackboard blackboard
    {
        get
        {
            return this.GetComponent<IBlackboard>();
        }
    }

    public List<IBlackboard> nestedBlackboards
    {
        get
        {
            return null;
        }
    }

    public float elapsedTime
    {
        get
        {
            // Measured from the last Execute call.
            return Time.time - m_timeStarted;
        }
    }

    public UnityEngine.Object baseObject
    {
        get { return this; }
    }

    public void SendTaskOwnerDefaults()
    {
        // Runs from Awake. Tasks assigned later through the ActionTask setter are not given this
        // owner here.
        foreach (var t in Tasks)
        {
            t.SetOwnerSystem(this);
        }
    }

    public void SendEvent(EventData eventData)
    {
        if (eventData != null)
        {
            var ag = this.agent;
            if (!ag.IsNull)
            {
                // Uses this object's GameObject, and no receiver is required.
                this.agent.gameObject.SendMessage("OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            IKeywordOwner keywordOwner = ActionTask as IKeywordOwner;
            if (keywordOwner != null)
            {
                foreach (Keyword keyword in keywordOwner.Keywords)
                {
                    yield return keyword;
                }
            }

            ActionList actionList = ActionTask as ActionList;
            if (actionList != null)
            {
                for (int i = 0; i < actionList.actions.Count; i++)
                {
                    IKeywordOwner actionKeywordOwner = actionList.actions[i] as IKeywordOwner;
                    if (actionKeywordOwner != null)
                    {
                        foreach (Keyword keyword in actionKeywordOwner.Keywords)
                        {
                            yield return keyword;
                        }
                    }
                }
            }
        }
    }

    public IEnumerable<Task> Tasks
    {
        get
        {
            if (ActionTask == null)
            {
                yield break;
            }

            // The ActionTask comes first, then any tasks it holds.
            yield return ActionTask;

            ITaskHolder taskHolder = ActionTask as ITaskHolder;
            if (taskHolder != null)
            {
                foreach (Task task in taskHolder.Tasks)
                {
                    yield return task;
                }
            }
        }
    }

    public IStatModSource StatModSource
    {
        get
        {
            // Prefers the sibling Card's source, falling back to this component.
            Card card = this.GetComponent<Card>();
            if (card != null)
            {
                return card.StatModSource;
            }

            return this;
        }
    }
}
