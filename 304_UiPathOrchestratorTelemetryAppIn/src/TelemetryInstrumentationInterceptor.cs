/*
 * Wraps proxied method calls with telemetry chosen by an attribute on the target method or,
 * failing that, on its type. Intercept reads the attribute and, as its flags ask, starts a
 * dependency operation, tracks an event and starts a stopwatch. It then hands the operation, timer
 * and name to InterceptSync or InterceptAsync, which run the real call, close whatever was started
 * and flag failures. For Task-returning methods the closing work waits for the task to finish, not
 * just for the method to return.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Microsoft.ApplicationInsights.DataContracts;
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Orchestrator.Telemetry.Abstractions.Extensions;

namespace UiPath.Orchestrator.Telemetry.AppInsight
{
    public class TelemetryInstrumentationInterceptor : ITelemetryInstrumentationInterceptor, IInterceptor
    {
        private readonly ITelemetryProvider _telemetryProvider;
        
        /// <summary>
        /// Appended to the metric name when the call fails, so a name like "Svc.Run" becomes
        /// "Svc.Run.WithException".
        /// </summary>
        private const string ExceptionSuffix = ".WithException";

        public TelemetryInstrumentationInterceptor(ITelemetryProvider telemetryProvider)
        {
            _telemetryProvider = telemetryProvider;
        }
        
        public void Intercept(IInvocation invocation)
        {
            // The method-level attribute wins, and the type-level one applies only when the method
            // has none.
            var instrumentation = invocation.MethodInvocationTarget.GetCustomAttribute<TelemetryInstrumentationAttribute>()
                ?? invocation.TargetType.GetCustomAttribute<TelemetryInstrumentationAttribute>();
            
            ITelemetryOperation operation = null;
            Stopwatch timer = null;
            string operationName = null;

            // Without an attribute, operation, timer and name all stay null and the call is
            // forwarded untouched.
            if (instrumentation != null)
            {
                operationName = $"{invocation.TargetType.Name}.{invocation.MethodInvocationTarget.Name}";

                if (instrumentation.Kind.HasFlag(InstrumentationKinds.Telemetry))
                {
                    operation = (_telemetryProvider as AppInsightProvider)
                        .GetTelemetryOperation<DependencyTelemetry>(new OperationOptions() { OperationName = operationName, TelemetryScope = default(TelemetryOperationScope) });
                }
                
                if (instrumentation.Kind.HasFlag(InstrumentationKinds.Event))
                {
                    _telemetryProvider.TrackEvent(operationName);
                }

                if (instrumentation.Kind.HasFlag(InstrumentationKinds.Metrics))
                {
                    timer = Stopwatch.StartNew();
                }
            }

            // Uninstrumented calls take the sync path even when they return a Task, since nothing
            // has to wait for completion.
            if (instrumentation != null && IsAsyncMethod(invocation.MethodInvocationTarget))
            {
                InterceptAsync(invocation, operation, timer, operationName);
            }
            else
            {
                InterceptSync(invocation, operation, timer, operationName);
            }
        }
        
        private static bool IsAsyncMethod(MethodInfo method)
        {
            // Task<T> derives from Task, so generic results count too, but ValueTask does not.
            return typeof(Task).IsAssignableFrom(method.ReturnType);
        }
        
        private void InterceptSync(IInvocation invocation, ITelemetryOperation operation, Stopwatch timer, string name)
        {
            bool hasException = false;
            
            try
            {
                invocation.Proceed();
            }
            catch (Exception)
            {
                if (operation != null)
                {
                    operation.Success = false;
                }

                hasException = true;
                // The bare rethrow keeps the original stack trace, and the finally block still
                // records the metric under the suffixed name.
                throw;
            }
            finally
            {
                if (operation != null)
                {
                    // Disposed whether or not the call threw, so every started operation is
                    // closed.
                    operation.Dispose();
                }

                if (timer != null)
                {
                    timer.Stop();
                    string meterName = hasException ? name + ExceptionSuffix : name;
                    _telemetryProvider.TrackMetric(meterName, timer.ElapsedMilliseconds);
                }
            }
        }

        private void InterceptAsync(IInvocation invocation, ITelemetryOperation operation, Stopwatch timer, string name)
        {
            // Proceed returns once the method hands back its Task, and the work may still be
            // running, so the closing steps go in a continuation.
            invocation.Proceed();

            ((Task)invocation.ReturnValue).ContinueWith((task) =>
            {
                if (operation != null)
                {
                    // A cancelled task is not faulted, so it is marked successful and its metric
                    // gets no suffix.
                    operation.Success = !task.IsFaulted;
                    operation.Dispose();
                }
                
                if (timer != null)
                {
                    timer.Stop();
                    string meterName = task.Exception == null && !task.IsFaulted ? name : name + ExceptionSuffix;
                    _telemetryProvider.TrackMetric(meterName, timer.ElapsedMilliseconds);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
