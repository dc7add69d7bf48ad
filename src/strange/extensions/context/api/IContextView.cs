using strange.extensions.mediation.api;

namespace strange.extensions.context.api
{
	/// <summary>
    /// Provides a reference to the context governing this <see cref="IView">View</see>
    /// </summary>
    public interface IContextView : IView
    {
        /// <summary>
        /// Settable, so the governing context can be assigned after construction.
        /// </summary>
        IContext context { get; set; }
    }
}
