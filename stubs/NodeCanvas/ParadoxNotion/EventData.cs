// Stand-in for ParadoxNotion.EventData (NodeCanvas library): a named event that a task system sends
// to its agent's GameObject as the OnCustomEvent message.
namespace ParadoxNotion
{
    public class EventData
    {
        public readonly string name;

        public EventData(string name)
        {
            this.name = name;
        }
    }
}
