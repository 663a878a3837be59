/*
 * Castle DynamicProxy interceptor that instruments proxied calls according to a
 * TelemetryInstrumentationAttribute found on the target method or, failing that, on its type.
 * Depending on the attribute's flags it opens a nested dependency operation, tracks an event named
 * Type.Method, and times the call as a metric. Synchronous calls are finished in a finally block,
 * and Task-returning calls are finished in a continuation when the task completes. Calls without
 * the attribute simply proceed.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public class TelemetryInstrumentationInterceptor : ITelemetryInstrumentationInterceptor
    {
        private const string ExceptionSuffix = ".WithException";
        private readonly ITelemetryProvider _telemetryProvider;

        public TelemetryInstrumentationInterceptor(ITelemetryProvider telemetryProvider)
        {
            _telemetryProvider = telemetryProvider;
        }

        public void Intercept(IInvocation invocation)
        {
            // Task-returning methods run in a copy of the caller's context, so an operation made
            // current for them does not stay current in the caller once they return.
            var callerContext = IsAsyncMethod(invocation.MethodInvocationTarget) ? ExecutionContext.Capture() : null;
            if (callerContext != null)
            {
                ExecutionContext.Run(callerContext, _ => InterceptInContext(invocation), null);
                return;
            }

            InterceptInContext(invocation);
        }

        private void InterceptInContext(IInvocation invocation)
        {
            // An attribute on the method replaces the type's attribute for that method.
            var attribute = invocation.MethodInvocationTarget.GetCustomAttribute<TelemetryInstrumentationAttribute>()
                            ?? invocation.TargetType.GetCustomAttribute<TelemetryInstrumentationAttribute>();

            ITelemetryOperation operation = null;
            Stopwatch timer = null;
            string name = null;
            if (attribute != null)
            {
                // For example, method Load on class Repo gives the name Repo.Load, which is used
                // for the operation, the event and the metric.
                name = invocation.TargetType.Name + "." + invocation.MethodInvocationTarget.Name;
                if (attribute.Kind.HasFlag(InstrumentationKinds.Dependency))
                {
                    // The cast succeeds only when the provider is AppInsightsProvider; with any
                    // other provider operation stays null and dependency tracking is skipped. The
                    // Nested scope times the call inside the current operation if one exists, and
                    // otherwise starts a new operation.
                    operation = (_telemetryProvider as AppInsightsProvider)?.GetTelemetryOperation<Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry>(new OperationOptions()
                    {
                        OperationName = name,
                        TelemetryScope = TelemetryOperationScope.Nested
                    });
                }

                if (attribute.Kind.HasFlag(InstrumentationKinds.Event))
                {
                    _telemetryProvider.TrackEvent(name);
                }

                if (attribute.Kind.HasFlag(InstrumentationKinds.Metric))
                {
                    timer = Stopwatch.StartNew();
                }
            }

            // Without an attribute, even async methods take the sync path, which only proceeds
            // because there is nothing to record.
            if (attribute != null && IsAsyncMethod(invocation.MethodInvocationTarget))
            {
                InterceptAsync(invocation, operation, timer, name);
            }
            else
            {
                InterceptSync(invocation, operation, timer, name);
            }
        }

        private static bool IsAsyncMethod(MethodInfo method)
        {
            return typeof(Task).IsAssignableFrom(method.ReturnType);
        }

        private void InterceptSync(IInvocation invocation, ITelemetryOperation operation, Stopwatch timer, string name)
        {
            bool withException = false;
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

                withException = true;
                throw;
            }
            finally
            {
                if (operation != null)
                {
                    operation.Dispose();
                }

                if (timer != null)
                {
                    timer.Stop();
                    // A failed call reports under its own name, for example
                    // Repo.Load.WithException, so failure times are kept apart from normal ones.
                    var durationName = withException ? name + ExceptionSuffix : name;
                    _telemetryProvider.TrackMetric(durationName, timer.ElapsedMilliseconds);
                }
            }
        }

        private void InterceptAsync(IInvocation invocation, ITelemetryOperation operation, Stopwatch timer, string name)
        {
            // Proceed returns as soon as the method hands back its task, so the finishing work is
            // left to the continuation.
            invocation.Proceed();

            ((Task)invocation.ReturnValue).ContinueWith(t =>
            {
                // The continuation runs when the task completes in any state, and
                // ExecuteSynchronously lets it run on the thread that completed the task. The
                // caller still awaits the original returned task.
                if (operation != null)
                {
                    // A cancelled task is not faulted, so a cancelled call is recorded here as
                    // successful.
                    operation.Success = !t.IsFaulted;
                    operation.Dispose();
                }

                if (timer != null)
                {
                    timer.Stop();
                    var durationName = t.Exception == null && !t.IsFaulted ? name : name + ExceptionSuffix;
                    _telemetryProvider.TrackMetric(durationName, timer.ElapsedMilliseconds);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
