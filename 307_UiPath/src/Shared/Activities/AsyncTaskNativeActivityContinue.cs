/*
 * Wraps an asynchronous native activity base so that, when ContinueOnError is true, exceptions
 * from starting the work or from resuming it are traced and swallowed instead of faulting the
 * workflow. Both entry points follow the same rule.
 */
using System;
using System.Diagnostics;
using System.Activities;
using System.Activities.Validation;

namespace UiPath.Shared.Activities
{
    public abstract class AsyncTaskNativeActivityContinue<T> : AsyncTaskNativeActivity<T>
    {
        /// <summary>
        /// Defaults to false, so errors propagate unless a workflow turns this on.
        /// </summary>
        public InArgument<bool> ContinueOnError { get; set; } = false;

        protected override void Execute(NativeActivityContext context)
        {
            try
            {
                base.Execute(context);
            }
            catch (Exception ex)
            {
                if (ContinueOnError.Get(context))
                {
                    Trace.TraceError(ex.ToString());
                }
                else
                {
                    throw;
                }
            }
        }

        protected override void BookmarkResumptionCallback(NativeActivityContext context, Bookmark bookmark, object value)
        {
            try
            {
                // Errors raised when execution resumes at a bookmark happen outside Execute, so
                // they need their own handler.
                base.BookmarkResumptionCallback(context, bookmark, value);
            }
            catch (Exception ex)
            {
                if (ContinueOnError.Get(context))
                {
                    Trace.TraceError(ex.ToString());
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
