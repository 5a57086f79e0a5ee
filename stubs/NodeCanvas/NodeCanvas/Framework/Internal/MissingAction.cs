// Stand-in for NodeCanvas.Framework.Internal.MissingAction (NodeCanvas library): what
// JSONSerializer gives in place of an action whose class it cannot find. It keeps the class name and
// the JSON text, and fails when run.
using System;

namespace NodeCanvas.Framework.Internal
{
    [Serializable]
    [ParadoxNotion.Design.Name("Missing Action")]
    public class MissingAction : ActionTask
    {
        public string missingType;

        public string recoveryState;

        protected override string info
        {
            get { return "Missing Action: " + missingType; }
        }

        protected override void OnExecute()
        {
            EndAction(false);
        }
    }
}
