namespace strange.extensions.dispatcher.eventdispatcher.api
{
	/// <summary>
	/// A simple object of three fields that can be received by an EventCallback or EmptyCallback.
	/// It is usually NOT dispatched on its own, rather it is created in response to an eventDispatcher.Dispatch() call.
	/// It contains:
	/// - the eventType with which you can identify the Event subject to the dispatch (e.g. MyEvents.ADD_USER)
	/// - the target that is dispatching the Event (i.e. the active object in the dispatch)
	/// - one and only one data object, usually a new object instantiated either at
	/// dispatch time or in advance of dispatch time. You can use the data property to deliver
	/// instructions, values, or any other data your Event receivers may want.
	/// The use of one data object is deliberate. If you have more data than can be packed
	/// into one object, do it here with one object. Don't use arrays; they are
	/// harder to read and undermine the strongly typed nature of your game. 
	/// </summary>
	public interface IEvent
	{
		/// <summary>
		/// Typed as object, so any value can identify the event.
		/// </summary>
		object type { get; set; }
		IEventDispatcher target { get; set; }
		/// <summary>
		/// Typed as object; receivers cast it to the type they expect.
		/// </summary>
		object data { get; set; }
	}
}
