// Stand-in for UnityEngine.Assertions.AssertionException (Unity engine): what a failed Assert
// throws, with the check's own message and the caller's.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        private readonly string m_userMessage;

        public AssertionException(string message, string userMessage)
            : base(message)
        {
            m_userMessage = userMessage;
        }

        public override string Message
        {
            get
            {
                return m_userMessage != null ? base.Message + "\n" + m_userMessage : base.Message;
            }
        }
    }
}
