/*
 * Empty SimpleEvent subclass; its type alone gives a distinct event key.
 */
namespace Fentera
{
	public class SimpleEventOnActivateCardComplete : SimpleEvent
	{
	}
}
