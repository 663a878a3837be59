/*
 * Yields status bar view models, each paired with a priority string that places it in the status
 * bar.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ISourceControlStatusBarService
    {
        IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> GetStatusBarItemViewModels();
    }
}
