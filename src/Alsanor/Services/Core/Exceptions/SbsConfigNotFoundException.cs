/*
 * Exception whose message names the configuration that could not be loaded.
 */
using System;

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsConfigNotFoundException : Exception {
        public SbsConfigNotFoundException(string configName) : base(
            string.Format("The configuration {0} could not be loaded. It either does not exist, or the local version has an invalid signature", configName)
        ) {
        }
    }
}
