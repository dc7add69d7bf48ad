namespace Alsanor.Services.Extensions
{
    public static class BoolAssertExtensions
    {
        /// <summary>
        /// condition.That(message) is Assert.That(condition, message): throws when the condition
        /// is false.
        /// </summary>
        public static void That(this bool condition, string message)
        {
            Assert.That(condition, message);
        }
    }
}
