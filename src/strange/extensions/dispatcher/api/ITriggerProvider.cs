namespace strange.extensions.dispatcher.api
{
	/// <summary>
	/// A TriggerProvider is a common object shared among potential GlobalDispatchers
	/// It provides organized access to sources of trigger events.
	/// </summary>
	public interface ITriggerProvider
	{
		/// <summary>
		/// Add a Triggerable that responds to trigger events.
		/// </summary>
		void AddTriggerable(ITriggerable target);

		/// <summary>
		/// Remove a Triggerable.
		/// </summary>
		void RemoveTriggerable(ITriggerable target);

		/// <summary>
		/// Count of the currently registered Triggerables.
		/// </summary>
		int Triggerables { get; }
	}
}
