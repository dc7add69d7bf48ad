/*
 * The number of arguments a listener takes, or NOT_FOUND.
 */
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public enum EventCallbackType
	{
		NO_ARGUMENTS=0,
		ONE_ARGUMENT=1,
		NOT_FOUND=2
	}
}
