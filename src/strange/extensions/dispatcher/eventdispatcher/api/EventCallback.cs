/*
 * Event listener that receives the dispatched event payload.
 */
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public delegate void EventCallback(IEvent payload);
}
