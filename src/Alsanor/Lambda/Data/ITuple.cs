/*
 * Internal tuple contract giving its element count and its string form.
 */
namespace Alsanor.Lambda.Data
{
	interface ITuple {
		int Size { get; }
		string ToString();	
	}
}
