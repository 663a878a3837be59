/*
 * Steps of a repair run: start and end markers for each application, deleting a registry subtree,
 * creating a key and setting a value. PerformsWriteOperations tells whether an implementation
 * writes; throwOnMissingKey defaults to false.
 */
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions.ActionExecutors
{
    internal interface IRepairActionExecutor
    {
        bool PerformsWriteOperations { get; }
        void StartExecutionAction( OfficeAppType currentAppType );
        void EndExecutionAction( OfficeAppType currentAppType );
        void DeleteSubTreeAction( IRegistryKey registryKey, string keyToDelete, bool throwOnMissingKey = false );
        IRegistryKey CreateKeyAction( IRegistryKey registryKey, string keyName );
        void SetValueAction( IRegistryKey registryKey, string keyName, string value );
    }
}
