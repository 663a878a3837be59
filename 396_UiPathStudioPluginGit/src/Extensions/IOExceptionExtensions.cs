namespace UiPath.Studio.Plugin.Git.Extensions
{
    using System.IO;

    internal static class IOExceptionExtensions
    {
        private const int ErrorSharingViolation = 32;
        private const int ErrorLockViolation = 33;

        /// <summary>
        /// True when the file could not be opened because another process holds it (a sharing or
        /// lock violation).
        /// </summary>
        public static bool IsFileInUse(this IOException exception)
        {
            var code = exception.HResult & 0xFFFF;
            return code == ErrorSharingViolation || code == ErrorLockViolation;
        }
    }
}
