namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// Thrown when the embedded browser cannot finish initializing, including when initialization
    /// exceeds its time limit.
    /// </summary>
    public sealed class BrowserInitializationException : Exception
    {
        public BrowserInitializationException(string message, Exception? innerException = null)
            : base(message, innerException)
        {
        }
    }
}
