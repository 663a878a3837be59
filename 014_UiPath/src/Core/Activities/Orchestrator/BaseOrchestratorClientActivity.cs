/*
 * Runs Orchestrator calls as workflow activities: BeginExecute creates a cancellation source,
 * builds a client from the context using TimeoutMS and BaseUriKeyName, starts the subclass's
 * ExecuteAsync with the context's token and wraps that Task as an IAsyncResult. Cancel signals the
 * source it finds in UserState. EndExecute hands the finished Task and the ContinueOnError value
 * to ThrowIfNeeded. The generic class follows the same path and also returns the Task's result or
 * a default.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities.Orchestrator
{
    /// <summary>
    /// Base class for Orchestrator client activities
    /// </summary>
    public abstract class BaseOrchestratorClientActivity : AsyncCodeActivity
    {
        #region Properties

        /// <summary>
        /// Subclasses put the Orchestrator call here; the token comes from the source created at
        /// the start of BeginExecute, so it must be observed for Cancel to have any effect.
        /// </summary>
        protected abstract Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context,
           CancellationToken ct);

        /// <summary>
        /// Timeout
        /// </summary>
        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        /// <summary>
        /// Continue execution on error
        /// </summary>
        [Category("Common")]
        [DefaultValue(null)]
        public InArgument<bool> ContinueOnError { get; set; }

        /// <summary>
        /// Key name passed to GenerateClientFromContext when the client is built; overriding it
        /// lets a subclass pick a different entry.
        /// </summary>
        protected virtual string BaseUriKeyName => "ConfigurationSvcUrl";

        #endregion


        #region Protected Methods

        /// <summary>
        /// Execution logic goes here
        /// </summary>
        /// <param name="context"></param>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            try
            {
                // The token source has to exist before the client is built and ExecuteAsync
                // starts, since GetCT and GetCTS both read it back from the context.
                context.CreateAndSetCancellationTokenSource();
                var orchestratorClient = context.GenerateClientFromContext(TimeoutMS, BaseUriKeyName);
  
                // ToApm adapts the running Task to the Begin/End pattern the workflow runtime
                // drives, handing on callback and state.
                return ExecuteAsync(orchestratorClient, context, context.GetCT()).ToApm(callback, state, context.GetCTS());
            }
            catch (Exception e)
            {
                // When ContinueOnError is true, the error is carried by a faulted Task.
                // EndExecute then handles it as it would any other faulted Task.
                if (ContinueOnError.Get(context) == false)
                    throw;
                return Task.FromException(e).ToApm(callback, state, context.GetCTS());
            }
        }

        /// <summary>
        /// Called by the runtime on cancellation; it does nothing unless UserState holds a
        /// CancellationTokenSource.
        /// </summary>
        protected override void Cancel(AsyncCodeActivityContext context)
        {
            if (context.UserState is CancellationTokenSource cts)
            {
                cts.Cancel();
            }
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // A null result ends here with nothing to check.
            if (!(result is Task usableTask)) return;
            // ContinueOnError is read here so ThrowIfNeeded can decide whether a faulted Task
            // raises.
            usableTask.ThrowIfNeeded(ContinueOnError.Get(context));
        }
        #endregion
    }

    public abstract class BaseOrchestratorClientActivity<T> : AsyncCodeActivity<T>
    {
        #region Properties

        protected abstract Task<T> ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context,
           CancellationToken ct);

        /// <summary>
        /// Timeout
        /// </summary>
        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        /// <summary>
        /// Continue execution on error
        /// </summary>
        [Category("Common")]
        [DefaultValue(null)]
        public InArgument<bool> ContinueOnError { get; set; }

        public virtual string BaseUriKeyName => "ConfigurationSvcUrl";

        #endregion


        #region Protected Methods

        /// <summary>
        /// Execution logic goes here
        /// </summary>
        /// <param name="context"></param>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            try
            {
                context.CreateAndSetCancellationTokenSource();
                var orchestratorClient = context.GenerateClientFromContext(TimeoutMS, BaseUriKeyName);
                
                return ExecuteAsync(orchestratorClient, context, context.GetCT()).ToApm(callback, state, context.GetCTS());
            }
            catch (Exception e)
            {
                // This follows the same rule as the non-generic class: a swallowed error returns
                // a faulted Task.
                if (ContinueOnError.Get(context) == false)
                    throw;
                // Task.FromException<T> keeps the Task typed, so the cast to Task<T> in EndExecute
                // succeeds; a non-generic faulted Task would fail that cast and skip the error
                // check entirely.
                return Task.FromException<T>(e).ToApm(callback, state, context.GetCTS());
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            if (context.UserState is CancellationTokenSource cts)
            {
                cts.Cancel();
            }
        }

        protected override T EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // A result that is not a Task<T> yields default(T), for example null for a reference
            // type or 0 for int, without consulting ContinueOnError.
            var task = result as Task<T>;
            var toReturn = default(T);

            if (task != null)
            {
                task.ThrowIfNeeded(ContinueOnError.Get(context));
                // Only reached when ThrowIfNeeded did not throw; ReturnResultOrDefault supplies
                // the activity's output value.
                toReturn = task.ReturnResultOrDefault();
            }
            return toReturn;
        }

        #endregion
    }
}
