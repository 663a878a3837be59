using System;
using System.Collections.Generic;
using System.Threading;
using UiPath.Core.Activities;

namespace UiPath.Models
{
    public class Retry
    {
        /// <summary>
        /// Retries an operation if exceptions are thrown
        /// </summary>
        /// <typeparam name="ResultType">Type of the function executed</typeparam>
        /// <param name="action">the action that should be retried</param>
        /// <param name="timeoutMS">Time to wait between retries</param>
        /// <param name="retryCount">Nuber of times to retry before throwing the exception</param>
        /// <returns>Result of the action if successful</returns>
        public static ResultType Do<ResultType>(Func<ResultType> action, int timeoutMS = 50, int retryCount = 3)
        {
            ResultType result = default;

            var exceptions = new List<Exception>();

            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    result = action();
                    break;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    Thread.Sleep(timeoutMS);
                }
            }

            if (exceptions.Count >= retryCount)
            {
                // retry limit exceeded
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
}
