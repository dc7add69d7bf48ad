/*
 * Internal ordering comparison that uses a comparer supplied by the caller.
 */
using System.Collections;

namespace Alsanor.Lambda.Data
{
	interface IStructuralComparable {
		int CompareTo(object that, IComparer comparer);
	}
}
