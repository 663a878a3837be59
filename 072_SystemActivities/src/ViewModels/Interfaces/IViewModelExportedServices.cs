/*
 * Registers and unregisters service instances by reference type T.
 */
namespace System.Activities.ViewModels.Interfaces
{
    public interface IViewModelExportedServices
    {
        void RegisterService<T>(T service) where T : class;
        void UnregisterService<T>(T service) where T : class;
    }
}
