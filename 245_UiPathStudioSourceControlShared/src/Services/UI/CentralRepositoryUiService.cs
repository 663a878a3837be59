/*
 * Supplies the source-control actions for centrally hosted repositories. Project items get
 * edit-access commands ahead of the base actions. File-system items get check-in and get-latest
 * controls ahead of the base actions. While registered, the edit-access service is also exposed
 * through the service repository as the access command factory, so Register and Unregister must be
 * called as a pair.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public abstract class CentralRepositoryUiService<TSourceControl> : BaseSourceControlUi<TSourceControl>
        where TSourceControl : ICentralRepositorySourceControlProvider
    {
        private readonly IEditAccessUiService _editAccessUiService;
        private readonly ICheckInUiService<IDialogCheckInArgsFactory> _checkInUiService;
        private readonly IGetLatestUiService _getLatestUiService;

        protected CentralRepositoryUiService(TSourceControl sourceControl, IEditAccessUiService editAccessUiService,
            ICheckInUiService<IDialogCheckInArgsFactory> checkInUiService, 
            IGetLatestUiService getLatestUiService,
            BaseSourceControlUiDependencies dependencies)
            : base(sourceControl, dependencies)
        {
            _editAccessUiService = editAccessUiService;
            _checkInUiService = checkInUiService;
            _getLatestUiService = getLatestUiService;
        }

        /// <summary>
        /// This is a lazy iterator, so the location check runs only when the result is enumerated.
        /// An item with a null or empty Location yields nothing at all, not even the base actions.
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem projectItem)
        {
            if (string.IsNullOrEmpty(projectItem.Location))
            {
                yield break;
            }
            foreach (var description in _editAccessUiService.CreateFileItemCommands(projectItem))
            {
                yield return description;
            }
            foreach (var description in base.EnumerateActions(projectItem))
            {
                yield return description;
            }
        }
        public override void Register(ServicePriority priority)
        {
            // The base registration runs first, and only then is the edit-access service added to
            // the shared repository.
            base.Register(priority);
            _serviceRepository.RegisterService<IAccessCommandFactory>(_editAccessUiService);
        }

        public override void Unregister()
        {
            base.Unregister();
            // This mirrors Register, removing the same instance that Register added under
            // IAccessCommandFactory.
            _serviceRepository.UnregisterService<IAccessCommandFactory>(_editAccessUiService);
        }
        
        /// <summary>
        /// The order is fixed: check-in comes first, then get latest for the item's full path, then
        /// whatever the base class yields. For example, a folder "C:\proj" yields check-in, then
        /// get latest for "C:\proj", then the base actions.
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(System.IO.Abstractions.FileSystemInfoBase item)
        {
            yield return _checkInUiService.CreateCheckInControl();
            yield return _getLatestUiService.CreateGetLatestControl(item.FullName);
            foreach (var description in base.EnumerateActions(item))
            {
                yield return description;
            }
        }
    }
}
