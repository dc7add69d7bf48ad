using strange.extensions.pool.impl;

namespace strange.extensions.command.api
{
	public interface IPooledCommandBinder
	{
		/// <summary>
        /// Get the pool bound to the specified key
        /// </summary>
        Pool<T> GetPool<T>();

        /// Flag to indicate whether this Command Binder retrieves Commands from a pool.
        /// This is only used in conjunction with <see cref="CommandExecutor"> implemented with CommandBindingFlags.Pooling
        /// <para>FALSE: </para> indicates that requests should return a new instance.
        /// <para>TRUE: </para> indicates that requests should retrieve from the release pool.
        bool usePooling { get; set; }
	}
}
