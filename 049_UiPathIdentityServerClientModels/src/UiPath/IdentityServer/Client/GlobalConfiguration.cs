namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The process-wide defaults that every accessor's own configuration is merged over.
    /// </summary>
    public class GlobalConfiguration : Configuration
    {
        private static IReadableConfiguration _instance = new GlobalConfiguration();

        public static IReadableConfiguration Instance
        {
            get { return _instance; }
            set { _instance = value ?? new GlobalConfiguration(); }
        }
    }
}
