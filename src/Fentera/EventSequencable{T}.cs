using NodeCanvas.Framework;

namespace Fentera
{
	/// <summary>
	/// A sequence step that triggers the event T for the agent and goes on once the event's
	/// listeners have all run.
	/// </summary>
	public abstract class EventSequencable<T> : ISequencable
		where T : Event
	{
		public abstract Agent GetAgent();

		public void Begin(System.Action a_callback)
		{
			EventManager.Trigger<T>(GetAgent(), a => a_callback());
		}

		public bool IsValid()
		{
			return true;
		}
	}
}
