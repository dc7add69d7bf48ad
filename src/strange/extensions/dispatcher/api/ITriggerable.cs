namespace strange.extensions.dispatcher.api
{
	/// <summary>
	/// A Triggerable can respond to trigger events.
	/// </summary>
	public interface ITriggerable
	{
		/// <summary>
		/// Responds to a Trigger(Type triggerType, data) event.
		/// The triggerType parameter is usually the Type of the Action being sent.
		/// The object parameter is usually the actual Action the triggerType was derived from.
		/// </summary>
		bool Trigger<T>(object data);

		/// <summary>
		/// Responds to a Trigger(object triggerType, data) event.
		/// The triggerType parameter is any value used to identify the type of Action being
		/// sent.
		/// The object parameter is usually the actual Action instantiated during a Trigger().
		/// </summary>
		bool Trigger(object key, object data);
	}
}
