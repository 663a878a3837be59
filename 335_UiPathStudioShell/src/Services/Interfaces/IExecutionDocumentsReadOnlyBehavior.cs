/*
 * Disposable contract that sets documents read-only from the execution state or a flag, with a
 * client callback for newly opened documents.
 */
using System;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Services.Interfaces
{
    public interface IExecutionDocumentsReadOnlyBehavior : IDisposable
    {
        void Update(IExecutionManagerService executionManager);
        void Update(bool readOnly);
    }

    public interface IExecutionDocumentsReadOnlyBehaviorClient
    {
        bool ShouldSetDocumentReadOnly();
    }
}
