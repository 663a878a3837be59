/*
 * Runs a COM call, retrying while the server answers that it is busy, and hands back the result
 * with an IDisposable that releases its COM reference. ExecuteWithRetry calls Retry, then wraps
 * the result in Disposable so callers can scope it with using.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace UiPath.Word.Utilities
{
    internal class ComUtils
    {
        internal const int RpcEServerCallRetryLater = unchecked((int)0x8001010A);

        public static IDisposable ExecuteWithRetry<T>(Func<T> func, out T obj, int noOfRetries = 3, int delay = 100)
        {
            obj = Retry(func, noOfRetries, delay);
            return new Disposable(obj);
        }

        /// <summary>
        /// Failures are counted before the comparison, so with noOfRetries 3 the call runs at most
        /// four times: failures one to three sleep for delay milliseconds and the fourth rethrows.
        /// A COM error with any other code rethrows at once, and exceptions that are not
        /// COMException are never caught.
        /// </summary>
        private static T Retry<T>(Func<T> func, int noOfRetries, int delay)
        {
            var noOfRetriesSoFar = 0;
            while (true)
            {
                try
                {
                    var res = func.Invoke();
                    return res;
                }
                catch (COMException ex)
                {
                    noOfRetriesSoFar++;
                    if (noOfRetriesSoFar <= noOfRetries && ex.ErrorCode == RpcEServerCallRetryLater)
                    {
                        Thread.Sleep(delay);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        private sealed class Disposable : IDisposable
        {
            private object _data;

            public Disposable(object obj)
            {
                _data = obj;
            }

            /// <summary>
            /// A second Dispose does nothing, because _data is null by then and the release
            /// extension skips null.
            /// </summary>
            public void Dispose()
            {
                _data.ReleaseComObject();
                _data = null;
            }
        }
    }
}
