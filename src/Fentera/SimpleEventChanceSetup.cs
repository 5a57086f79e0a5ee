/*
 * Empty SimpleEvent subclass, also marked with the IMinigameEvent interface.
 */
namespace Fentera
{
	public class SimpleEventChanceSetup : SimpleEvent, IMinigameEvent
	{
		
	}
}
