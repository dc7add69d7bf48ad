/*
 * A queue of request URLs that can be written out, initialised with a path.
 */
namespace Alsanor.Tracking
{
	public interface IRequestQueue
	{
		void Init (string path);

		void Enqueue (string url);

		bool Dequeue (string url);

		string Peek ();

		void Write ();

		void Clear ();
	}
}
