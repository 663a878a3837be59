/*
 * Awaits a task producing an AsyncResult and, if that result faulted, logs its exception at error
 * level with the given message. It then passes the same result on, so callers can keep using it.
 * ResultIs checks whether a result completed successfully with an expected value.
 */
using NLog;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class AsyncResultExtensions
    {
        public static async Task<AsyncResult> LogErrorIfFailed(this Task<AsyncResult> invoker, ILogger logger, string message)
        {
            AsyncResult result = await invoker;

            if (result.IsFaulted)
            {
                logger.Exception(result.Exception, message);
            }

            return result;
        }

        public static async Task<AsyncResult<T>> LogErrorIfFailed<T>(this Task<AsyncResult<T>> invoker, ILogger logger, string message)
        {
            AsyncResult<T> result = await invoker;

            if (result.IsFaulted)
            {
                logger.Exception(result.Exception, message);
            }

            return result;
        }

        public static bool ResultIs<T>(this AsyncResult<T> asyncResult, T expectedValue)
        {
            // A result that did not complete successfully never matches; object.Equals lets a null
            // expected value match a null result.
            return asyncResult.IsCompletedSuccessfully && object.Equals(asyncResult.Result, expectedValue);
        }
    }
}
