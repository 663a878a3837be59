/*
 * Exception raised when the LaunchDarkly SDK client cannot reach an initialized state within the
 * configured number of creation attempts.
 */
using System;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    [Serializable]
    public class LaunchDarklyClientNotInitializedException : Exception
    {
        public LaunchDarklyClientNotInitializedException() { }

        public LaunchDarklyClientNotInitializedException(string message) : base(message) { }

        public LaunchDarklyClientNotInitializedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
