/*
 * CanHandle tests an exception; Handle then awaits work against a provider for it, and its title
 * argument defaults to null.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IItemExistsErrorWizard
    {
        bool CanHandle(Exception ex);

        Task<bool> Handle(ISourceControlProvider sourceControl, Exception ex, string title=null);
    }
}
