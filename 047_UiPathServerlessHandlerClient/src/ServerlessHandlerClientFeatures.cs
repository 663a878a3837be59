namespace UiPath.Serverless.Handler.Client
{
    /// <summary>
    /// Exposes the supported ServerlessHandlerClient features.
    /// </summary>
    public static class ServerlessHandlerClientFeatures
    {
        /// <summary>
        /// HasFeature matches this value with ordinal, case-sensitive equality, so it is the only
        /// name that reports true.
        /// </summary>
        public const string TrackJobMeteredExecution = "TrackJobMeteredExecution";
    }

}
