// Stand-in for InControl.PlayerTwoAxisAction (InControl input library): two axes read from four
// single-direction actions, each axis the positive action's value less the negative one's.
using UnityEngine;

namespace InControl
{
    public class PlayerTwoAxisAction
    {
        private readonly PlayerAction m_negativeX;
        private readonly PlayerAction m_positiveX;
        private readonly PlayerAction m_negativeY;
        private readonly PlayerAction m_positiveY;

        internal PlayerTwoAxisAction(PlayerAction a_negativeX, PlayerAction a_positiveX, PlayerAction a_negativeY, PlayerAction a_positiveY)
        {
            m_negativeX = a_negativeX;
            m_positiveX = a_positiveX;
            m_negativeY = a_negativeY;
            m_positiveY = a_positiveY;
        }

        public float X
        {
            get
            {
                return m_positiveX.Value - m_negativeX.Value;
            }
        }

        public float Y
        {
            get
            {
                return m_positiveY.Value - m_negativeY.Value;
            }
        }

        public Vector2 Value
        {
            get
            {
                return new Vector2(X, Y);
            }
        }
    }
}
