/*
 * Event listener that takes no arguments.
 */
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public delegate void EmptyCallback();
}
