/*
 * Adapts Task-based code to the workflow async activity pattern.
 * TaskAsyncCodeActivityWithResult<T> creates a token source for each execution and keeps it in
 * UserState so Cancel can trigger it. It then starts the subclass's ExecuteAsyncWithResult and
 * returns a TaskCompletionSource task. EndExecute turns that finished task into a result, a
 * cancellation or an exception, and honours ContinueOnError. TaskAsyncCodeActivity fits tasks
 * without a result into this by mapping them to a null object result and skipping output.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public abstract class TaskAsyncCodeActivity : TaskAsyncCodeActivityWithResult<object>
    {
        /// <summary>
        /// Subclasses put their work here; ExecuteAsyncWithResult wraps the returned task.
        /// </summary>
        protected new abstract Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override Task<object> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // With NotOnCanceled, a canceled task leaves the continuation canceled, and EndExecute
            // marks it canceled. A fault from OperationCanceledException becomes a null result, an
            // UninitializedNodeException is wrapped in ElementNotSetException, and any other inner
            // exception is rethrown.
            return ExecuteAsync(context, cancellationToken).ContinueWith<object>(t => 
            {
                if (t.IsFaulted)
                {
                    if (t.Exception.InnerException is OperationCanceledException)
                        return null;
                    if (t.Exception.InnerException is UninitializedNodeException)
                        throw new ElementNotSetException(t.Exception.InnerException);
                    else throw t.Exception.InnerException;
                }

                return null;
            }, TaskContinuationOptions.NotOnCanceled);
        }
        
        protected override void OutputResult(AsyncCodeActivityContext context, object result)
        {
            // Do nothing
        }
    }
    
    public abstract class TaskAsyncCodeActivityWithResult<T> : AsyncCodeActivity<T>
    {
        /// <summary>
        /// Determines if an error will be thrown in case one exception occures. The default value is false.
        /// </summary>
        [Category("Common")]
        [DefaultValue(null)]
        public InArgument<bool> ContinueOnError { get; set; }

        protected abstract Task<T> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken);
        protected abstract void OutputResult(AsyncCodeActivityContext context, T result);

        /// <summary>
        /// Sealed, so subclasses can supply work only through ExecuteAsyncWithResult.
        /// </summary>
        protected sealed override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var tokenSource = new CancellationTokenSource();
            // Cancel casts UserState back to CancellationTokenSource, so UserState must keep
            // holding it for the whole execution.
            context.UserState = tokenSource;

            var executeAsync = ExecuteAsyncWithResult(context, tokenSource.Token);

            // keep the Task alive when output task is cancelled
            var output = new TaskCompletionSource<T>(state);
            executeAsync.Unwrap(output, callback, tokenSource);

            return output.Task;
        }

        protected override T EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var resultTask = (Task<T>)result;
            try
            {
                if (resultTask.IsFaulted) 
                {
                    if (resultTask.Exception.InnerException is UninitializedNodeException)
                        throw new ElementNotSetException(resultTask.Exception.InnerException);
                    else
                        throw resultTask.Exception.InnerException;
                }                    
                // Faults are checked first, so a faulted task reports its error even when
                // cancellation was requested; a completed task still counts as canceled if the
                // context asked for cancellation.
                if (resultTask.IsCanceled || context.IsCancellationRequested)
                {
                    context.MarkCanceled();
                    return default(T);
                }
                // OutputResult runs before the value is returned; TaskAsyncCodeActivity makes it a
                // no-op.
                OutputResult(context, resultTask.Result);
                return resultTask.Result;
            }
            catch(OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch (Exception)
            {
                // When ContinueOnError is true the error is dropped and default(T) is returned.
                if (!ContinueOnError.Get(context))
                    throw;
            }
            return default(T);
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            ((CancellationTokenSource)context.UserState).Cancel();
        }
    }
}
