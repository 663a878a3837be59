/*
 * Blocking waits on tasks that catch an AggregateException and rethrow only its InnerException, so
 * callers see the request's own exception type.
 */
#region

using System;
using System.Threading.Tasks;

#endregion

namespace UiPath.AutomationGateway.Helper.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class TaskExtensionMethods
    {
        public static T GetResult<T>(this Task<T> task)
        {
            try
            {
                return task.Result;
            }
            catch (AggregateException ex)
            {
                throw ex.InnerException;
            }
        }

        public static void ToCompletion(this Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
