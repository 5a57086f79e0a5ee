using NodeCanvas.Framework;

namespace Fentera
{
	/// <summary>
	/// SimpleEventSequencable for a card event.
	/// </summary>
	public class CardEventSequencable<T> : SimpleEventSequencable<T>
		where T : CardEvent
	{
		public CardEventSequencable(Agent a_agent)
			: base(a_agent)
		{
		}
	}
}
