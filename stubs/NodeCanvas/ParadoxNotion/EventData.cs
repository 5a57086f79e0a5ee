// Stand-in for ParadoxNotion.EventData (NodeCanvas library): an event that a task system sends to
// its agent's GameObject as the OnCustomEvent message.
namespace ParadoxNotion
{
    public class EventData
    {
    }
}
