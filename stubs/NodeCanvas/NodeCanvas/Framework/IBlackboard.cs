// Stand-in for NodeCanvas.Framework.IBlackboard (NodeCanvas library): a set of named, typed variables
// that tasks read and write through BBParameters.
using System;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        /// <summary>
        /// The variable called a_name whose value can be read as a_type (any type when a_type is
        /// null), or null.
        /// </summary>
        Variable GetVariable(string a_name, Type a_type);

        /// <summary>
        /// Adds a variable of a_type called a_name, replacing one of that name.
        /// </summary>
        Variable AddVariable(string a_name, Type a_type);

        /// <summary>
        /// Writes a_value to the variable called a_name, adding one of a_value's type when there is
        /// none.
        /// </summary>
        Variable SetValue(string a_name, object a_value);
    }
}
