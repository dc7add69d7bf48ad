/*
 * Exception type for assertion failures, offering the usual message and inner-exception
 * constructors.
 */
namespace Alsanor.Services.ErrorTracking
{
    public class AssertException : System.Exception
    {
        public AssertException() {}

        public AssertException(string message) : base(message) {}

        public AssertException(string message, System.Exception inner) : base(message, inner) {}
    }
}
