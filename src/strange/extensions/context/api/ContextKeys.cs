namespace strange.extensions.context.api
{
	/// <summary>
    /// Keys to crosscontext bindings by the context.
    /// </summary>
    public enum ContextKeys
    {
        //The Context
        CONTEXT = 0,
        //The ContextView
        CONTEXT_VIEW = 1,
        /// <summary>
        /// Values are explicit, so inserting members cannot renumber them.
        /// </summary>
        CONTEXT_DISPATCHER = 2,
        CROSS_CONTEXT_DISPATCHER = 3
    }
}
