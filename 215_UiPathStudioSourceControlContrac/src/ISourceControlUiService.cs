using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// UI layer for a provider. A lower DisplayPriority means a higher priority, and values 0 to 10
    /// are reserved for Studio.
    /// </summary>
    public interface ISourceControlUiService
        : IActionUiService<IProjectItem>,
          IActionUiService<FileSystemInfoBase>,
          IBadgeService<IProjectItem>,
          IBadgeService<FileSystemInfoBase>,
          IServiceRepositoryRegistration,
          IDisposable,
          IAddCommandProvider
    {
        /// <summary>
        /// Get the source control provider associated with the UI Component
        /// </summary>
        ISourceControlProvider Provider { get; }

        /// <summary>
        /// The integer based priority that indicates where it falls
        /// in order of the current layers. The lower the number, the higher priority
        /// it has. 0 to 10 are reserved for use by Studio.
        /// </summary>
        int DisplayPriority { get; }

        /// <summary>
        /// Returns all the action item added by this source control provider
        /// </summary>
        IEnumerable<SourceControlDashboardButton> EnumerateDashboardActions();

        /// <summary>
        /// Returns the viewmodels that this source control dashboard offers
        /// and the priorites in which they will be shown
        /// in the studio status bar
        /// </summary>
        IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> EnumerateStatusBarItems();
    }
}
