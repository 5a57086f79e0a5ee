using System;
using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The event system as the game runs it: an EventManager scene object whose children are the
/// event kinds, listeners subscribed to it, and EventManager.Trigger calls from the game.
/// </summary>
public class AdventureEventTests
{
    /// <summary>
    /// The EventManager with one child a kind, built as the scene loader would.
    /// </summary>
    static EventManager CreateEventManager(params Type[] a_eventTypes)
    {
        GameObject managerObject = SceneLoader.Root("EventManager");
        foreach (Type type in a_eventTypes)
        {
            SceneLoader.Add(SceneLoader.Child(managerObject, type.Name), type);
        }
        EventManager manager = SceneLoader.Add<EventManager>(managerObject);
        SceneLoader.Load();
        return manager;
    }

    /// <summary>
    /// A game listener (as meta modifiers make) bound to a_eventType at a_order. It logs its name
    /// when triggered and keeps the callback in a_pending, or calls it at once when a_pending is
    /// null.
    /// </summary>
    static MetaModifier.Listener MetaListener(Type a_eventType, int a_order, string a_name, List<string> a_log, Dictionary<string, Action<bool>> a_pending)
    {
        List<EventListener.EventBinding> bindings = new List<EventListener.EventBinding> { new EventListener.EventBinding(a_eventType, a_order) };
        return new MetaModifier.Listener(bindings, null,
            (agent, callback) =>
            {
                a_log.Add(a_name);
                if (a_pending != null)
                {
                    a_pending[a_name] = callback;
                }
                else
                {
                    callback(true);
                }
            },
            null,
            null);
    }

    [Fact]
    public void TriggerRunsListenersInBindingOrderEachAfterThePreviousCallsBack()
    {
        TestEngine.Fresh();
        CreateEventManager(typeof(SimpleEventDiceSetup), typeof(CardEventDiceSetup));

        List<string> log = new List<string>();
        Dictionary<string, Action<bool>> pending = new Dictionary<string, Action<bool>>();
        EventManager.Instance.Subscribe(MetaListener(typeof(SimpleEventDiceSetup), 5, "late", log, pending));
        EventManager.Instance.Subscribe(MetaListener(typeof(SimpleEventDiceSetup), 1, "early", log, pending));
        EventManager.Instance.Subscribe(MetaListener(typeof(SimpleEventDiceSetup), 3, "middle", log, null));
        EventManager.Instance.Subscribe(MetaListener(typeof(CardEventDiceSetup), 0, "other kind", log, null));

        object agentObject = new object();
        List<object> calledBackWith = new List<object>();
        EventManager.Trigger<SimpleEventDiceSetup>(Agent.Make(agentObject), a => calledBackWith.Add(a.Object));

        // The first listener starts inside Trigger; the next waits for its callback.
        Assert.Equal(new List<string> { "early" }, log);
        EngineLoop.RunFrames(3);
        Assert.Equal(new List<string> { "early" }, log);
        Assert.Empty(calledBackWith);

        pending["early"](true);
        EngineLoop.RunFrames(1);
        Assert.Equal(new List<string> { "early", "middle", "late" }, log);
        Assert.Empty(calledBackWith);

        pending["late"](true);
        EngineLoop.RunFrames(1);
        Assert.Equal(new List<object> { agentObject }, calledBackWith);
        Assert.Equal(3, log.Count);
    }

    /// <summary>
    /// A listener of a card (made as the scene loader makes it), bound to a_eventType at a_order,
    /// whose action sets the objective channel a_channel to a_index; a_condition, if any, is its
    /// condition. The card subscribes it (Card.SubscribeEventListeners).
    /// </summary>
    static SimpleEventListener ChannelListener(Type a_eventType, int a_order, ObjectiveChannel a_channel, int a_index, ConditionTask a_condition = null)
    {
        GameObject cardObject = SceneLoader.Root("card " + a_index);
        Blackboard blackboard = SceneLoader.Add<Blackboard>(cardObject);
        SimpleEventListener listener = SceneLoader.Add<SimpleEventListener>(cardObject);
        listener.EventBindings.Add(new EventListener.EventBinding(a_eventType, a_order));
        SetObjectiveIndexTask task = new SetObjectiveIndexTask();
        task.m_channel = new BBParameter<ObjectiveChannel> { name = "channel" };
        task.m_targetIndex = new BBParameter<int>(a_index);
        listener.ActionTask = task;
        listener.ConditionTask = a_condition;
        SceneLoader.Add<LocalStringLibrary>(cardObject);
        UtilityCard card = SceneLoader.Add<UtilityCard>(cardObject);
        SceneLoader.Load();
        blackboard.SetValue("channel", a_channel);

        Card.SubscribeEventListeners(card, new EventListener[] { listener });
        return listener;
    }

    /// <summary>A condition that holds while the channel's index is above a_index.</summary>
    static ConditionTask IndexAbove(int a_index)
    {
        ConditionTaskCheckObjectiveChannelIndex check = new ConditionTaskCheckObjectiveChannelIndex();
        check.m_checkType = ParadoxNotion.CompareMethod.GreaterThan;
        check.m_channel = new BBParameter<ObjectiveChannel> { name = "channel" };
        check.m_index = new BBParameter<int>(a_index);
        return check;
    }

    [Fact]
    public void ListenersThatCannotTriggerAreListedButPassedOver()
    {
        TestEngine.Fresh();
        EventManager manager = CreateEventManager(typeof(SimpleEventWheelSetup));
        TestEngine.Set(manager.EventsByType[typeof(SimpleEventWheelSetup)], "m_showFailedTriggers", true);

        ObjectiveChannel channel = new ObjectiveChannel();
        List<string> log = new List<string>();
        ChannelListener(typeof(SimpleEventWheelSetup), 1, channel, 2);
        EventManager.Instance.Subscribe(MetaListener(typeof(SimpleEventWheelSetup), 2, "meta", log, null));
        ChannelListener(typeof(SimpleEventWheelSetup), 3, channel, 7, IndexAbove(5));

        bool calledBack = false;
        EventManager.Trigger<SimpleEventWheelSetup>(a => calledBack = true);
        EngineLoop.RunFrames(2);

        Assert.Equal(2, channel.Index);
        Assert.Equal(new List<string> { "meta" }, log);
        Assert.True(calledBack);
    }

    [Fact]
    public void SuppressionSkipsListenersOrAllButMetaModifiers()
    {
        TestEngine.Fresh();
        CreateEventManager(typeof(SimpleEventWheelComplete));
        ObjectiveChannel channel = new ObjectiveChannel();
        List<string> log = new List<string>();
        ChannelListener(typeof(SimpleEventWheelComplete), 1, channel, 4);
        EventManager.Instance.Subscribe(MetaListener(typeof(SimpleEventWheelComplete), 2, "meta", log, null));

        int callbacks = 0;
        EventManager.SuppressEvents();
        try
        {
            EventManager.Trigger<SimpleEventWheelComplete>(a => callbacks++);
        }
        finally
        {
            EventManager.UnsuppressEvents();
        }
        Assert.Equal(1, callbacks);
        Assert.Equal(-1, channel.Index);
        Assert.Empty(log);

        EventManager.SuppressEvents(EventManager.EventSuppressionMode.AllButMeta);
        try
        {
            EventManager.Trigger<SimpleEventWheelComplete>(a => callbacks++);
            EngineLoop.RunFrames(2);
        }
        finally
        {
            EventManager.UnsuppressEvents(EventManager.EventSuppressionMode.AllButMeta);
        }
        Assert.Equal(2, callbacks);
        Assert.Equal(-1, channel.Index);
        Assert.Equal(new List<string> { "meta" }, log);

        EventManager.Trigger<SimpleEventWheelComplete>(a => callbacks++);
        EngineLoop.RunFrames(2);
        Assert.Equal(3, callbacks);
        Assert.Equal(4, channel.Index);
    }
}
