using System;
using System.IO;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences
{
    /// <summary>
    /// Tells a failure of the project's activities database that comes from another studio instance holding
    /// its file open.
    /// </summary>
    public static class DatabaseExceptionExtensions
    {
        private const int SharingViolation = unchecked((int)0x80070020);
        private const int LockViolation = unchecked((int)0x80070021);

        /// <summary>Whether the exception, or one that it wraps, is a sharing or lock violation on a file.</summary>
        public static bool IsDatabaseLockedByAnotherInstance(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is AggregateException aggregate)
                {
                    foreach (var inner in aggregate.InnerExceptions)
                    {
                        if (inner.IsDatabaseLockedByAnotherInstance())
                        {
                            return true;
                        }
                    }

                    return false;
                }

                if (current is IOException && (current.HResult == SharingViolation || current.HResult == LockViolation))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
