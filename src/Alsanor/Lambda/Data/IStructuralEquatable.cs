/*
 * Internal equality and hashing driven by a comparer supplied by the caller.
 */
using System.Collections;

namespace Alsanor.Lambda.Data
{
	interface IStructuralEquatable {
		bool Equals(object that, IEqualityComparer comparer);
		int GetHashCode(IEqualityComparer comparer);
	}
}
