using System.Runtime.InteropServices;

namespace System
{
    /// <summary>
    /// Scoped release of COM objects: the object is handed out and released when the returned handle is disposed
    /// (null and plain managed objects are left alone); string.IsNullOrEmpty and IsNullOrWhiteSpace as extension calls.
    /// </summary>
    internal static class SystemExtensions
    {
        public static IDisposable DisposeWithReleaseComObject<T>(T comObject, out T result)
        {
            result = comObject;
            return new ComObjectExtensions.ComReleaser(comObject);
        }
    }

    /// <summary>
    /// The same as extension calls.
    /// </summary>
    internal static class ComObjectExtensions
    {
        public static IDisposable DisposeWithReleaseComObject<T>(this T comObject, out T result)
        {
            result = comObject;
            return new ComReleaser(comObject);
        }

        public static IDisposable DisposeWithReleaseComObject<T>(this T comObject)
        {
            return new ComReleaser(comObject);
        }

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        internal sealed class ComReleaser : IDisposable
        {
            private object _comObject;

            public ComReleaser(object comObject)
            {
                _comObject = comObject;
            }

            public void Dispose()
            {
                if (_comObject != null && Marshal.IsComObject(_comObject))
                {
                    Marshal.ReleaseComObject(_comObject);
                }
                _comObject = null;
            }
        }
    }
}
