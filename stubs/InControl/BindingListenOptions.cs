// Stand-in for InControl.BindingListenOptions (InControl input library): the rules that
// PlayerAction.ListenForBinding follows when it captures a new binding.
namespace InControl
{
    public class BindingListenOptions
    {
        /// <summary>
        /// Whether a controller that no profile knows (style Unknown) may give a binding.
        /// </summary>
        public bool IncludeUnknownControllers { get; set; }

        /// <summary>
        /// Above zero, capturing a binding first removes the oldest bindings of its kind until
        /// fewer than this many are left.
        /// </summary>
        public uint MaxAllowedBindingsPerType { get; set; }
    }
}
