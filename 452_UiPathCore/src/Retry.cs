/*
 * Calls a delegate up to retryCount times, sleeping timeoutMS after each failure, and returns the
 * first successful result, otherwise throwing every collected exception in one AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace UiPath.Core
{
    public class Retry
    {
        public static ResultType Do<ResultType>(Func<ResultType> action, int timeoutMS = 50, int retryCount = 3)
        {
            var exceptions = new List<Exception>();
            for (int i = 0; i < retryCount; ++i)
            {
                try
                {
                    return action();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    Thread.Sleep(timeoutMS);
                }
            }

            // With retryCount zero or less, action is never called and an empty AggregateException
            // is thrown.
            throw new AggregateException(exceptions);
        }

        public static void Do(Action action, int timeoutMS = 50, int retryCount = 3)
        {
            Do<object>(() => { action(); return null; }, timeoutMS, retryCount);
        }
    }
}
