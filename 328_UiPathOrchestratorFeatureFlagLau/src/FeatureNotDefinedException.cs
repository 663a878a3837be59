/*
 * Exception thrown by the LaunchDarkly feature checker when a requested feature name has no
 * definition in the feature manager.
 */
using System;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    [Serializable]
    public class FeatureNotDefinedException : Exception
    {
        public FeatureNotDefinedException() { }

        public FeatureNotDefinedException(string message) : base(message) { }

        public FeatureNotDefinedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
