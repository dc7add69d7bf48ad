#region using statements

using System;
using System.Collections.Generic;

#endregion

namespace MiscUtil.Collections
{
    #region

    /// <summary>
    ///     Equality comparer that projects to another type for comparisons.
    /// </summary>
    /// <typeparam name="TSource">Type of objects to compare</typeparam>
    /// <typeparam name="TKey">Type of key to use in real comparisons</typeparam>
    public class ProjectionEqualityComparer<TSource, TKey> : IEqualityComparer<TSource>
    {
        #region Fields

        private readonly IEqualityComparer<TKey> comparer;

        private readonly Func<TSource, TKey> projection;

        #endregion

        #region Constructors

        /// <summary>
        ///     Creates an instance which uses the default comparer for the key type.
        /// </summary>
        /// <param name="projection">Projection to use when performing comparisons</param>
        public ProjectionEqualityComparer(Func<TSource, TKey> projection)
            : this(projection, null)
        {
        }

        /// <summary>
        ///     Creates an instance using a specified comparer for the key type.
        /// </summary>
        /// <param name="projection">Projection to use when performing comparisons</param>
        /// <param name="comparer">Comparer to use after projecting</param>
        public ProjectionEqualityComparer(Func<TSource, TKey> projection, IEqualityComparer<TKey> comparer)
        {
            // A null comparer falls back to the key type's default equality.
            this.comparer = comparer ?? EqualityComparer<TKey>.Default;
            // The projection is not checked here; a null one fails only when Equals or GetHashCode
            // first calls it.
            this.projection = projection;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Determines whether two sources are considered equal by projecting them and
        ///     comparing the resulting values.
        /// </summary>
        /// <param name="x">First source to compare</param>
        /// <param name="y">Second source to compare</param>
        /// <returns>True if the objects are considered equal, false if they aren't.</returns>
        public bool Equals(TSource x, TSource y)
        {
            // Two nulls are equal and a null never equals a non-null, so the projection is never
            // called with null.
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            return comparer.Equals(projection(x), projection(y));
        }

        /// <summary>
        ///     Projects the value and returns the hash code for the resulting value, using
        ///     the specified key comparer.
        /// </summary>
        /// <param name="obj">Object to project and find the hash code for</param>
        /// <returns>Hash code of the projected value</returns>
        public int GetHashCode(TSource obj)
        {
            // Unlike Equals, a null source throws instead of hashing.
            if (obj == null)
                throw new ArgumentNullException("obj");

            // Uses the same comparer as Equals, so sources with equal keys share a hash code.
            return comparer.GetHashCode(projection(obj));
        }

        #endregion
    }

    #endregion
}
