// Stand-in for InControl.PlayerActionSet (InControl input library): a named group of actions that
// InputManager updates once a frame, with the options that rebinding follows. The two-argument
// CreatePlayerAction is the game's own addition: it keeps the action's display-name link.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        private readonly List<PlayerAction> m_actions = new List<PlayerAction>();
        private readonly ReadOnlyCollection<PlayerAction> m_readOnlyActions;
        private readonly BindingListenOptions m_listenOptions = new BindingListenOptions();

        protected PlayerActionSet()
        {
            m_readOnlyActions = new ReadOnlyCollection<PlayerAction>(m_actions);
            InputManager.AddPlayerActionSet(this);
        }

        public ReadOnlyCollection<PlayerAction> Actions
        {
            get
            {
                return m_readOnlyActions;
            }
        }

        public BindingListenOptions ListenOptions
        {
            get
            {
                return m_listenOptions;
            }
        }

        protected PlayerAction CreatePlayerAction(string a_name)
        {
            return CreatePlayerAction(a_name, null);
        }

        /// <summary>
        /// The second argument is the game's StringLink for the action's display name, handed
        /// back by PlayerAction.StringLink.
        /// </summary>
        protected PlayerAction CreatePlayerAction(string a_name, object a_stringLink)
        {
            PlayerAction action = new PlayerAction(a_name, a_stringLink, this);
            m_actions.Add(action);
            return action;
        }

        /// <summary>
        /// The argument order is negative X, positive X, negative Y, positive Y.
        /// </summary>
        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction a_negativeX, PlayerAction a_positiveX, PlayerAction a_negativeY, PlayerAction a_positiveY)
        {
            return new PlayerTwoAxisAction(a_negativeX, a_positiveX, a_negativeY, a_positiveY);
        }

        /// <summary>
        /// Starting to listen on one action stops any other action of the set from listening.
        /// </summary>
        internal void StopListeningExcept(PlayerAction a_action)
        {
            foreach (PlayerAction action in m_actions)
            {
                if (action != a_action)
                {
                    action.StopListening();
                }
            }
        }

        internal void UpdateActions()
        {
            foreach (PlayerAction action in m_actions)
            {
                action.Update();
            }
        }
    }
}
