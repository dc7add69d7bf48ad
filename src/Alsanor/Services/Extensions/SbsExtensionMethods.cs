/*
 * Small argument and status-code helpers: Assert.That turns a false condition into an
 * ArgumentException with a fixed prefix, IsNotNull treats empty strings like null, and Is and In
 * compare an HttpStatusCode with raw integer codes.
 */
using System;
using System.Net;

namespace Alsanor.Services.Extensions
{
    public class Assert
    {
        /// <summary>
        /// The private constructor leaves That as the only way to use Assert.
        /// </summary>
        private Assert()
        {
        }

        public static void That(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException("[SBS-SDK] Invalid Argument: " + message);
            }
        }
    }

    public static class AssertExtensions
    {
        public static bool IsNotNull(this object obj)
        {
            // For example, "" gives false here, while any non-null non-string object gives true.
            if (obj is string)
            {
                return !String.IsNullOrEmpty(obj as string);
            }

            return obj != null;
        }
    }

    public static class SbsExtensionMethods
    {
        public static bool Is(this HttpStatusCode statusCode, int intCode)
        {
            return (int) statusCode == intCode;
        }

        /// <summary>
        /// With no codes passed, the loop never runs and the result is false.
        /// </summary>
        public static bool In(this HttpStatusCode statusCode, params int[] intCodes)
        {
            foreach (int intCode in intCodes)
            {
                if ((int) statusCode == intCode)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
