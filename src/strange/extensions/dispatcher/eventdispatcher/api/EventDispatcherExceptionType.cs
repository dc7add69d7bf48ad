/*
 * Dispatcher error kinds: null event key, type mismatch and target invocation.
 */
namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public enum EventDispatcherExceptionType
	{
		EVENT_KEY_NULL=0,
		EVENT_TYPE_MISMATCH=1,
		TARGET_INVOCATION=2
	}
}
