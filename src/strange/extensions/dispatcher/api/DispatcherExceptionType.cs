namespace strange.extensions.dispatcher.api
{
	/// <summary>
	/// Explicit numbers 0 and 1; the default is NULL_FACTORY.
	/// </summary>
	public enum DispatcherExceptionType
	{
		//Failure to provide a TARGET during creation time.
		NULL_FACTORY = 0,
		ILLEGAL_CALLBACK_HANDLER = 1
	}
}
