/*
 * Keeps the current host interop services in an AsyncLocal, so each async flow sees its own value.
 * BeginScope swaps in new services and restores the prior ones on disposal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace System.Activities.ViewModels.Interfaces
{
    [ExcludeFromCodeCoverage]
    internal static class HostInterop
    {
        private static readonly AsyncLocal<IHostInteropServices> Current = new AsyncLocal<IHostInteropServices>();

        internal static IHostInteropServices Services
        {
            get { return Current.Value; }
            set { Current.Value = value; }
        }

        internal static IDisposable BeginScope(IHostInteropServices services)
        {
            // Saving the prior value lets scopes nest, but they must be disposed in reverse order,
            // or an outer value comes back too early.
            var old = Services;
            Services = services;
            return new DesignViewModels.Disposable(() => Services = old);
        }
    }
}
