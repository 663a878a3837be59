using System;
using System.Collections.Generic;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs a callback until it succeeds or the attempt limit is reached, sleeping timeoutMS after
    /// each failure. Once the attempts are used up, it throws one AggregateException holding every
    /// failure in order. The void overload wraps the action in a function that returns null.
    /// </summary>
    class Retry
    {
        public static ResultType Do<ResultType>(Func<ResultType> action, int timeoutMS = 50, int retryCount = 3)
        {  
            List<Exception> exceptions = new List<Exception>();

            ResultType result = default(ResultType);
            int Retries = 0;

            for (Retries = 0; Retries < retryCount; Retries++)
            {
                try
                {
                    result = action();
                    break;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    System.Threading.Thread.Sleep(timeoutMS);
                }
            }
            // Reached only when no attempt succeeded. With retryCount 0 nothing runs, and an empty
            // AggregateException is thrown.
            if (Retries >= retryCount)
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }

        public static void Do(Action action, int timeoutMS = 50, int retryCount = 3)
        {
            Do<object>(() => { action(); return null; }, timeoutMS: timeoutMS, retryCount: retryCount);
        }
    }
}
