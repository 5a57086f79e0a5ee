namespace Fentera
{
	/// <summary>
	/// The run of one trigger of an Event: the Event updates it each frame while it is alive and
	/// ends it once it is not.
	/// </summary>
	public abstract class EventProcessQueue
	{
		public abstract bool Alive { get; }

		public abstract void Update();

		public abstract void EndQueue();

		public abstract string GetDebugInfo();
	}
}
