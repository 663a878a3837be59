/*
 * Converts an AppDomainAwaitable into its interface form and bridges that form to ordinary tasks.
 * AsTask awaits the awaitable inside an async method, so its result or exception surfaces as a
 * Task, and ConfigureAwait builds on AsTask to choose the continuation context.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public static class AppDomainAwaitableExtensions
    {
        public static IAppDomainAwaitable<R> AsAwaitable<R>(this AppDomainAwaitable<R> appDomainAwaitable)
        {
            return new AppDomainAwaitableAdapter<R>(appDomainAwaitable);
        }

        public static async Task<R> AsTask<R>(this IAppDomainAwaitable<R> awaitable)
        {
            // With the adapter type, repeated awaits share one awaiter, so the factory still runs
            // only once.
            return await awaitable;
        }

        /// <summary>Awaits through <see cref="AsTask{R}"/>, continuing on the captured context or not.</summary>
        public static System.Runtime.CompilerServices.ConfiguredTaskAwaitable<R> ConfigureAwait<R>(this IAppDomainAwaitable<R> awaitable, bool continueOnCapturedContext)
        {
            return awaitable.AsTask().ConfigureAwait(continueOnCapturedContext);
        }
    }
}
