/*
 * Routes file-system operations on version-controlled items through a source control provider once
 * the service is registered with the extended file system as an IFileSystemOperations handler.
 * Delete, move and trash requests go straight to the provider. CanHandle and IsEditingAllowed ask
 * the provider whether it tracks a path and whether that path is being edited. BeginAccessAsync
 * picks read-only, full or provider-managed edit access, sometimes after asking the user, and can
 * save a "don't show again" choice through the settings service. Register must be called before
 * the service takes part; Dispose unregisters it.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Utils;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <inheritdoc cref="SourceControlFileSystemService{TSourceControl}" />
    public class SourceControlFileSystemService<TSourceControl> : ISourceControlFileSystemService
        where TSourceControl : ISourceControlProviderWithFileSystem
    {
        /// <summary>
        /// Define read-only file access service that delegates other operations to the
        /// input filesystem service.
        /// </summary>
        protected readonly IExtendedFileSystem _extendedFileSystem;
        /// <summary>
        /// Source control provider
        /// </summary>
        protected readonly TSourceControl _versionControl;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IEditAccessUiService _editAccessUiService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ISettingsService _settingsService;

        /// <summary>Constructor for Read-only filesystem service</summary>
        /// <param name="versionControl">Source control provider</param>
        /// <param name="extendedFileSystem">Extended filesystem service</param>
        /// <param name="applicationStateService">Application state service for Do controls checkin/undo</param>
        /// <param name="editAccessUiService">Source control service for operations involving UI components</param>
        /// <param name="messageBoxService">Message box that asks about Beginning edit</param>
        /// <param name="settingsService">Settings service Do not show File Prompt on edit again</param>
        public SourceControlFileSystemService(TSourceControl versionControl, IExtendedFileSystem extendedFileSystem,
            IMessageBoxService messageBoxService, IApplicationStateService applicationStateService, IEditAccessUiService editAccessUiService,
            ISettingsService settingsService)
        {
            _versionControl = versionControl;
            _messageBoxService = messageBoxService;
            _extendedFileSystem = extendedFileSystem;
            _applicationStateService = applicationStateService;
            _editAccessUiService = editAccessUiService;
            _settingsService = settingsService;
        }


        /// <inheritdoc />
        public void Dispose()
        {
            // Disposal removes this instance from the extended file system, so it stops receiving
            // operations.
            Unregister();
        }

        /// <inheritdoc />
        public async Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
        {
            ParameterCheck.ThrowIfNull(args, nameof(args));

            var path = args.Path;
            // When no mode is requested and the application state disallows edit operations, the
            // item opens read-only without querying the provider.
            if (args.DesiredAccess == null && !_applicationStateService.AllowEditOperations)
            {
                return new BeginAccessResult { AccessMode = AccessMode.ReadOnlyAccess };
            }
            var status = await _versionControl.GetItemStatusAsync(path.FullName);
            // An item the provider does not track, or whose status comes back null, needs no
            // checkout and gets full access.
            if (status == Status.NotControlled || status == null)
            {
                return new BeginAccessResult { AccessMode = AccessMode.FullAccess };
            }

            // An explicit read-only request skips the prompt; BeginReadOnlyAccess is virtual, so
            // derived services can change what read-only access returns.
            if (args.DesiredAccess == AccessMode.ReadOnlyAccess)
            {
                return await BeginReadOnlyAccess(path);
            }

            //Ask to check out for edit
            if (status == Status.LocalLock && args.DesiredAccess == null &&
                _versionControl.Settings.EditFilePromptDisabled != true)
            {
                // The checkbox callback updates this variable, so after Show returns it holds the
                // box's last checked state.
                bool? dontShowThisAgain = false;
                var currentResponse = _messageBoxService
                    .Question(string.Format(Resources.CheckOutForEditQuestion, args.DisplayName ?? path.Name))
                    .WithButtonSet(MessageBoxButton.YesNoCancel,
                        new MessageBoxButtonCaptions
                        {
                            Yes = Resources.EditCaption,
                            No = Resources.ReadOnlyCaption,
                        }).WithCheckbox(Resources.DontShowAgainLabel, @checked => { dontShowThisAgain = @checked; })
                    .Show();

                // Yes (true) falls through to BeginEditItemAsync, No (false) opens read-only, and
                // any other response, such as Cancel, returns a canceled result.
                if (currentResponse == true)
                {
                    // The choice is saved only after Edit, so choosing Read-only with the box
                    // ticked does not suppress later prompts.
                    if (dontShowThisAgain == true)
                    {
                        _versionControl.Settings.EditFilePromptDisabled = true;
                        // The cast to dynamic makes the call bind against the settings object's
                        // runtime type instead of its declared type.
                        _settingsService.SetSettingObject((dynamic)_versionControl.Settings);
                    }
                }
                else if (currentResponse == false)
                {
                    return await BeginReadOnlyAccess(path);
                }
                else
                {
                    return new BeginAccessResult { IsCanceled = true };
                }
            }

            // Every remaining case, including an explicit FullAccess request, a Yes answer and a
            // disabled prompt, lets the provider begin the edit with the original arguments.
            return await _versionControl.BeginEditItemAsync(args);
        }

        /// <inheritdoc />
        public bool CanHandle(FileSystemInfoBase path)
        {
            ParameterCheck.ThrowIfNull(path, nameof(path));

            return _versionControl.ContainsItem(path.FullName);
        }

        /// <inheritdoc />
        public async Task<bool> CanHandleAsync(FileSystemInfoBase path)
        {
            ParameterCheck.ThrowIfNull(path, nameof(path));

            return await _versionControl.ContainsItemAsync(path.FullName);
        }

        /// <inheritdoc />
        public void Delete(FileSystemInfoBase path)
        {
            _versionControl.DeleteItem(path);
        }

        /// <inheritdoc />
        public async Task DeleteAsync(FileSystemInfoBase path)
        {
            await _versionControl.DeleteItemAsync(path);
        }

        /// <inheritdoc />
        public async Task EndAccessAsync(IEndAccessArgs args)
        {
            await _versionControl.EndEditItemAsync(args);
        }

        /// <inheritdoc />
        public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path)
        {
            ParameterCheck.ThrowIfNull(path, nameof(path));

            var result = new IsEditingAllowedResult
            {
                IsEditingAllowed = !_versionControl.ContainsItem(path.FullName) || _versionControl.IsEditing(path.FullName)
            };
            if (!result.IsEditingAllowed)
            {
                result.Reason = string.Format(Resources.FileNotCheckedOutForEdit, path.Name);
                // A denial carries a reason and a UI control that requests full access for the
                // same path.
                result.BeginEditControlDescription = _editAccessUiService.CreateBeginEditControl(new BeginAccessArgs(path, AccessMode.FullAccess));
            }

            // The method yields exactly one result, but as an iterator it runs nothing, not even
            // the null check, until the caller enumerates it.
            yield return result;
        }

        /// <inheritdoc />
        public void Move(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            _versionControl.MoveItem(@from, to);
        }

        /// <inheritdoc />
        public async Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            await _versionControl.MoveItemAsync(from, to);
        }

        /// <inheritdoc />
        public void SendToTrash(FileSystemInfoBase fileInfo)
        {
            // Trash requests do the same provider delete as Delete.
            _versionControl.DeleteItem(fileInfo);
        }

        public void Register(ServicePriority priority)
        {
            // Registers this instance as an IFileSystemOperations handler at the given priority;
            // Unregister and Dispose reverse this.
            _extendedFileSystem.RegisterService<IFileSystemOperations>(this, priority);
        }

        public void Unregister()
        {
            _extendedFileSystem.UnregisterService<IFileSystemOperations>(this);
        }

        /// <summary>Read only access</summary>
        protected virtual Task<IBeginAccessResult> BeginReadOnlyAccess(FileSystemInfoBase path)
        {
            return Task.FromResult<IBeginAccessResult>(new BeginAccessResult { AccessMode = AccessMode.ReadOnlyAccess });
        }
    }
}
