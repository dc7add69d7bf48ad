namespace strange.extensions.context.api
{
	/// <summary>
    /// Events triggered by the Context on itself
    /// </summary>
    public enum ContextEvent
    {
		//Determines when the context should be started
        START=0
    }
}
