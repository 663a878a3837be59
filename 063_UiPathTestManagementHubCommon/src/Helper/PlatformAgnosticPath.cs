namespace UiPath.TestManagementHub.Common.Helper
{
    /// <summary>
    /// Paths sent by clients on any platform, split on both '/' and '\'.
    /// </summary>
    public static class PlatformAgnosticPath
    {
        /// <summary>
        /// The last segment: "C:\runs\shot.png" and "runs/shot.png" both give "shot.png".
        /// </summary>
        public static string GetFileName(string path) => path?[(path.LastIndexOfAny(new[] { '/', '\\' }) + 1)..];
    }
}
