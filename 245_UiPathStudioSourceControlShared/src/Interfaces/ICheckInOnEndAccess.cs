/*
 * Runs an asynchronous operation for end-access arguments within an operation context. hasEdits is
 * passed as an async delegate, so the edit check runs only if the implementation invokes it.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Shared.ViewModels.Validation;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface ICheckInOnEndAccess
    {
        Task ExecuteAsync(IEndAccessArgs args, SourceControlOperationContext context, Func<Task<bool>> hasEdits);
    }
}
