namespace strange.extensions.context.api
{
	/// <summary>
	/// NO_CONTEXT_VIEW is 0 and NO_MEDIATION_BINDER is 1.
	/// </summary>
	public enum ContextExceptionType
	{
		//No ContextView has been provided
		NO_CONTEXT_VIEW,
		//No IMediationBinder has been injected
		NO_MEDIATION_BINDER
	}
}
