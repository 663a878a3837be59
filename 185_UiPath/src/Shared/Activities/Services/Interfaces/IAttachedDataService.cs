/*
 * Declares methods to store, read and remove data attached to a reference-type target, each
 * reporting success as a bool.
 */
namespace UiPath.Shared.Activities.Services.Interfaces
{
    internal interface IAttachedDataService
    {
        bool SetAttachedData<TTarget, TData>(TTarget target, TData attachedData, string attachedDataKey = null) where TTarget : class;
        bool TryGetAttachedData<TTarget, TData>(TTarget target, out TData attachedData, string attachedDataKey = null) where TTarget : class;
        /// <summary>
        /// This overload lists TData before TTarget, the reverse of the order used by the other
        /// methods.
        /// </summary>
        bool TryRemoveAttachedData<TData, TTarget>(TTarget target) where TTarget : class;
        bool TryRemoveAttachedData<TTarget>(TTarget target, string attachedDataKey) where TTarget : class;
    }
}
