/*
 * Runs cards through handling one at a time, in the order they were added. AddProcess queues a
 * Process that wraps the card, the handling action and a callback. Update, called by the owner,
 * starts the next queued process only when none is running. A process marks the player as having
 * seen its card and hands the action a completion callback. When that callback is invoked, the
 * caller's callback runs and the current process is cleared, so the next one starts on a later
 * Update. The static helpers find a task system's owner by walking from the system to its agent's
 * component.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

public class CardProcessor
{
    public class Process : CardProcessor
    {
        public Card Card { get { return m_card; } }
        public bool Complete { get { return m_complete; } }

        Card m_card;
        Action<Card, Action<Card>> m_action;
        Action<Card> m_callback;
        bool m_complete = false;

        public Process( Card a_card, Action<Card, Action<Card>> a_action, Action<Card> a_callback )
        {
            m_card = a_card;
            m_action = a_action;
            m_callback = a_callback;
        }

        public void Execute()
        {
            if(m_card != null)
            {
                Debug.Log( "Processing " + m_card.gameObject.name );

                Player.Instance.SeeCard( m_card );
                // The action must call OnCardHandled when it is done, possibly later; until then
                // this process stays current and no other card starts.
                m_action.Invoke( m_card, OnCardHandled );
            }
            else
            {
                // A null card completes at once, and the callback still runs with null.
                OnCardHandled( null );
            }
        }

        private void OnCardHandled( Card a_card )
        {
            // The card the action reports replaces the original, so the callback receives whatever
            // card the action passed back.
            m_card = a_card;
            m_complete = true;

            if( m_callback != null )
                m_callback.Invoke( m_card );
        }
    }


    Process m_currentProcess = null;
    Queue<Process> m_processQueue = new Queue<Process>();
    

    public static ICardProcessorOwner GetOwner<T>(T a_obj)
    {
        ICardProcessorOwner owner = a_obj as ICardProcessorOwner;
        if( owner != null )
            return owner;
        
        ITaskSystem taskSystem = a_obj as ITaskSystem;
        if( taskSystem != null )
            return GetOwner( taskSystem.agent.Component );

        return null;
    }

    public static Card GetOwnerCard( ITaskSystem a_ownerSystem )
    {
        ICardTaskSystem cardTaskSystem = GetOwner( a_ownerSystem ) as ICardTaskSystem;
        if( cardTaskSystem != null )
            return cardTaskSystem.Card;
        return null;
    }


    public void Update()
    {
        if( m_currentProcess == null && m_processQueue.Count > 0 )
        {
            m_currentProcess = m_processQueue.Dequeue();
            m_currentProcess.Execute();
        }
        else if( m_currentProcess != null )
        {
            m_currentProcess.Update();
        }
    }

    public Process AddProcess( Card a_card, Action<Card, Action<Card>> a_action, Action<Card> a_callback )
    {
        // The wrapper runs the caller's callback before clearing the current process, so the next
        // card begins only on a following Update.
        Process process = new Process( a_card, a_action, c => OnProcessComplete( c, a_callback ) );
        m_processQueue.Enqueue( process );
        return process;
    }

    private void OnProcessComplete( Card a_card, Action<Card> a_callback )
    {
        if( a_callback != null )
            a_callback.Invoke( a_card );

        m_currentProcess = null;
    }
}
