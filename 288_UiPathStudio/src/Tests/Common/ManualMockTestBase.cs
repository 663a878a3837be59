/*
 * Test base that uses a real Autofac service locator with no automatic mocks. Subclasses register
 * dependencies in RegisterServices, and the locator is disposed with the test.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Tests.Common
{
    public class ManualMockTestBase : System.IDisposable
    {
        protected IServiceLocator _serviceLocator = new UiPath.Studio.App.ServiceLocator. ServiceLocatorAutofac();
        private bool _isDisposed;

        protected TImpl CreateService<TService, TImpl>()
            where TService : class
            where TImpl : class
        {
            // Registration happens on each call, just before resolving, so overrides run here
            // rather than at construction.
            RegisterServices();
            return _serviceLocator.ResolveType<TService>() as TImpl;
        }

        protected virtual void RegisterServices()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return early, so the locator is disposed once.
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                ((System.IDisposable)_serviceLocator).Dispose();
            }

            _isDisposed = true;
        }
        
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
