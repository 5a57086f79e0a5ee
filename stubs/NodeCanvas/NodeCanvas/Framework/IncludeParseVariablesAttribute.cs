// Stand-in for NodeCanvas.Framework.IncludeParseVariablesAttribute (NodeCanvas library, the game's
// version): an editor marker on fields whose text holds variables, kept as a plain attribute.
using System;

namespace NodeCanvas.Framework
{
    [AttributeUsage(AttributeTargets.Field)]
    public class IncludeParseVariablesAttribute : Attribute
    {
    }
}
