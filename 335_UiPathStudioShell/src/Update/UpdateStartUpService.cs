/*
 * Runs Squirrel's install, update and uninstall hooks for Studio when auto-update is enabled. The
 * constructor records the Studio, Assistant and Diagnostic Tool executables with their Start Menu
 * shortcut paths, plus an Agent Desktop entry used only for removal. IsShutdownRequired lets
 * SquirrelAwareApp match the command-line args to OnInitialInstall, OnAppUpdate or OnAppUninstall.
 * Each hook sets _isActionTaken, then manages shortcuts, the .xaml icon and file association,
 * leftover stubs, extensions, license folders and browser invocation. Most steps run through Safe,
 * so a failing step is traced as a warning and the following steps still run. The returned flag
 * tells the caller whether any hook ran.
 */
extern alias ChildSession;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using Squirrel;
using UiPath.BrowserInvocation.Installer;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.ShellApplication;
using UiPath.Service.Api;
using Communication = ChildSession::UiPath.Service.Api.Communication;

namespace UiPath.Studio.Shell.Update
{
    public class UpdateStartUpService : IUpdateStartUpService
    {
        /// <summary>
        /// Executable names deleted from the Squirrel root directory on install and update by
        /// RemoveUnusedStubs.
        /// </summary>
        private static readonly string[] s_unusedStubs = { "UiRobot.exe", "UiPath.Service.Host.exe", "UiPath.Service.UserHost.exe", "UiPath.ChildSession.Service.exe", "UiPath.Executor.exe", "UiExplorer.exe", "UiPath.SelectorEditor.exe", "UiPath.Vision.Host.exe", "UiPath.Vision.Host32.exe" };
        /// <summary>
        /// During an update, each name becomes a "/&lt;name&gt; /repair /silent" argument to the
        /// setup extensions executable.
        /// </summary>
        private static readonly string[] s_extensionsToRepair = { "Chrome", "Firefox", "Edge", "RdpClient" };
        private const string XamlIcoFileName = "xaml-file.ico";
        private const string RobotAgentExecutable = "UiPath.Agent.exe";
        private const string DiagToolExecutable = "UiPath.DiagnosticTool.exe";
        private const string StudioShortcutName = "UiPath Studio";
        private const string RobotAgentShortcutName = "UiPath Robot";
        private const string DiagToolShortcutName = "UiPath Diagnostic Tool";
        private const string RobotAssistantShortcutName = "UiPath Assistant";
        private const string RobotAssistantAppUserModelId = @"UiPathAssistant\UiPath.Assistant.exe";
        /// <summary>
        /// Squirrel shortcut lookups and removals only look at the Start Menu.
        /// </summary>
        private static readonly ShortcutLocation ShortcutLocations = ShortcutLocation.StartMenu;
        private const string DefaultKeyName = "";
        /// <summary>
        /// The ProgId the .xaml key is pointed at; RemoveFileAssociation compares against it before
        /// deleting that key.
        /// </summary>
        private const string StudioProgId = "UiPathStudio.xaml";
        private const string XamlRegistryKey = @"Software\Classes\.xaml";
        /// <summary>
        /// Key under which the ProgId's description, DefaultIcon and open command are written.
        /// </summary>
        private static readonly string s_studioProgIdRegistryKey = $@"Software\Classes\{StudioProgId}";
        /// <summary>
        /// Relative folder appended to the local, roaming and common application data roots when
        /// the license is removed.
        /// </summary>
        private const string _licensePath = @"UiPath\LicenseInternal";

        private readonly IFileSystem _fileSystem;
        private readonly IPathConstants _pathConstants;
        private readonly IRegistryService _registryService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly ISettingsService _settingsService;
        private readonly IToolsService _toolsService;
        private readonly IUpdateInfoService _updateInfoService;
        private readonly IEnvironment _environment;
        /// <summary>
        /// Targets handled by AddShortcuts and RemoveShortcuts; stays null when auto-update is
        /// disabled, because the constructor returns before building it.
        /// </summary>
        private readonly List<ExecutableInfo> _executableInfos;
        private readonly ExecutableInfo _studioExecutableInfo;

        /// <summary>
        /// Name is what Squirrel's shortcut calls receive. Path is used for taskbar pin checks and
        /// the install folder. ShortcutPath is where the shortcut file is saved and deleted.
        /// AppUserModelId is only given for the Assistant.
        /// </summary>
        private class ExecutableInfo
        {
            public ExecutableInfo(string name, string path, string shortcutPath, string appUserModelId = null)
            {
                Name = name;
                Path = path;
                ShortcutPath = shortcutPath;
                AppUserModelId = appUserModelId;
            }

            public string Name { get; }

            public string Path { get; }

            public string ShortcutPath { get; }
            public string AppUserModelId { get; }
        }

        public UpdateStartUpService(IFileSystem fileSystem,
                                    IPathConstants pathConstants,
                                    IRegistryService registryService,
                                    ISettingsService settingsService,
                                    IToolsService toolsService,
                                    IAppLauncherService appLauncherService,
                                    IUpdateInfoService updateInfoService,
                                    IEnvironment environment)
        {
            _fileSystem = fileSystem;
            _pathConstants = pathConstants;
            _registryService = registryService;
            _settingsService = settingsService;
            _toolsService = toolsService;
            _appLauncherService = appLauncherService;
            _updateInfoService = updateInfoService;
            _environment = environment;

            // With auto-update off, the executable infos stay null. The hooks that read them are
            // only reached through IsShutdownRequired, which returns false on the same flag first.
            if (!updateInfoService.IsAutoUpdateEnabled)
            {
                return;
            }

            // Path of the running entry assembly; its folder is the base for the Agent Desktop and
            // Diagnostic Tool paths.
            var studioExecutablePath = Assembly.GetEntryAssembly().Location;
            var studioExecutableName = Path.GetFileName(studioExecutablePath);
            _studioExecutableInfo = new ExecutableInfo(studioExecutableName, studioExecutablePath, GetShortcutPath(StudioShortcutName));

            var assistantPath = Path.Combine(_pathConstants.AssistantFolder, _pathConstants.AssistantExecutableName);
            var oldAgentDesktopPath = Path.Combine(Path.GetDirectoryName(studioExecutablePath), OldNewRobotAgentRelativePath);
            // Kept out of _executableInfos, so its shortcuts are removed during updates and
            // uninstalls but never created.
            _oldAgentDesktopInfo = new ExecutableInfo(oldAgentDesktopPath, oldAgentDesktopPath, GetShortcutPath(AgentDesktopShortcutName));
            var diagToolPath = Path.Combine(Path.GetDirectoryName(studioExecutablePath), DiagToolExecutable);

            // The Assistant uses its full path as Name and carries its AppUserModelId; the
            // Diagnostic Tool uses only its file name as Name.
            _executableInfos = new List<ExecutableInfo>
            {
                _studioExecutableInfo,
                new ExecutableInfo(assistantPath, assistantPath, GetShortcutPath(RobotAssistantShortcutName), RobotAssistantAppUserModelId),
                new ExecutableInfo(DiagToolExecutable, diagToolPath, GetShortcutPath(DiagToolShortcutName))
            };
        }

        public bool IsShutdownRequired(string[] args)
        {
            if (!_updateInfoService.IsAutoUpdateEnabled)
            {
                return false;
            }

            // The manager lives only while HandleEvents runs; the hooks use it for the root app
            // directory and for shortcut calls.
            using (var mgr = new UpdateManager(_updateInfoService.GetUpdateUrl()))
            {
                SquirrelAwareApp.HandleEvents(onInitialInstall: _ => OnInitialInstall(mgr),
                                              onAppUpdate: _ => OnAppUpdate(mgr),
                                              onAppUninstall: _ => OnAppUninstall(mgr),
                                              onFirstRun: null,
                                              arguments: args);
            }

            // True only if one of the three hooks ran for these args.
            return _isActionTaken;
        }
        #region File Operations Helpers

        /// <summary>
        /// File access goes through the injected IFileSystem, so the file steps work against
        /// whatever file system was supplied.
        /// </summary>
        private IPath Path => _fileSystem.Path;

        private IFile File => _fileSystem.File;

        private IDirectory Directory => _fileSystem.Directory;

        #endregion File Operations Helpers

        #region Shortcuts and File Association

        // 0. There are 3 scenarios: Install, Update, Uninstall
        // 1. Common to all: on any of them, we need to manage the shortcuts and icon
        // 2. On install and update we also need file associations.
        // 3. On uninstall we remove file association

        // Note! On AddShortcuts, here we MUST call the AddShortcut with the appUserModelId parameter set
        // Older Robot versions created shortcuts without the respective appUserModelId and it registered wrong in taskbar

        private bool _isActionTaken;

        /// <summary>
        /// The icon is copied before the association that points at it is registered. Install
        /// repairs only the Office add-in, not the browser extensions.
        /// </summary>
        private void OnInitialInstall(UpdateManager mgr)
        {
            _isActionTaken = true;

            AddShortcuts(mgr);
            EnsureXamlIconFile(mgr);
            AddFileAssociation(mgr);
            RemoveUnusedStubs(mgr);
            RepairOfficeExtensions();
            InstallBrowserInvocation();
        }

        /// <summary>
        /// The earlier shortcuts are removed first, so the re-added ones replace them.
        /// </summary>
        private void OnAppUpdate(UpdateManager mgr)
        {
            _isActionTaken = true;

            // Failures while removing the old shortcuts are ignored so that the update can go on
            try
            {
                RemoveShortcuts(mgr);
            }
            catch
            {
            }
            AddShortcuts(mgr);
            EnsureXamlIconFile(mgr);
            AddFileAssociation(mgr);
            RemoveUnusedStubs(mgr);
            // Unlike install, update also relaunches the setup extensions repair for the browsers
            // and RdpClient, then repairs the Office add-in.
            RepairExtensions();
            UpdateBrowserInvocation();
        }

        /// <summary>
        /// Uninstall clears the association, shortcuts, license folders, Excel add-in and browser
        /// invocation; it leaves the copied icon and the stub cleanup alone.
        /// </summary>
        private void OnAppUninstall(UpdateManager mgr)
        {
            _isActionTaken = true;

            RemoveFileAssociation();
            RemoveShortcuts(mgr);
            RemoveLicense();
            RemoveExtensions();
            RemoveBrowserInvocation();
        }

        private void AddShortcuts(UpdateManager mgr)
        {
            // After Squirrel's shortcuts for each executable are rewritten, the user host path is
            // registered, matching the unregister at the start of RemoveShortcuts.
            _executableInfos.ForEach(info => AddShortcut(mgr, info.Name, info.ShortcutPath, info.AppUserModelId));
            Communication.RegisterUserHostPath();
        }

        private const string OldNewRobotAgentRelativePath = @"AgentDesktop\AgentDesktop.exe";
        private const string AgentDesktopShortcutName = "UiPath Agent Desktop";
        private readonly ExecutableInfo _oldAgentDesktopInfo;

        private void RemoveShortcuts(UpdateManager mgr)
        {
            Communication.UnregisterUserHostPath();

            // The three removal steps are wrapped separately, so a failing Squirrel removal still
            // lets the .lnk file and the taskbar pin be removed.
            foreach (ExecutableInfo info in _executableInfos.Concat(new[] { _oldAgentDesktopInfo }))
            {
                Safe(() => mgr.RemoveShortcutsForExecutable(info.Name, ShortcutLocations));
                Safe(() =>
                {
                    if (File.Exists(info.ShortcutPath))
                    {
                        File.Delete(info.ShortcutPath);
                    }
                });
                Safe(() =>
                {
                    if (Squirrel.Shell.TaskbarHelper.IsPinnedToTaskbar(info.Path))
                    {
                        Squirrel.Shell.TaskbarHelper.UnpinFromTaskbar(info.Path);
                    }
                });
            }
        }

        private void RemoveLicense()
        {
            // Uses the injected environment; each of the three roots gets _licensePath appended,
            // e.g. <local app data>\UiPath\LicenseInternal.
            var localAppDataFolder = _fileSystem.Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _licensePath);
            var appDataFolder = _fileSystem.Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _licensePath);
            var commonAppDataFolder = _fileSystem.Path.Combine(_environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _licensePath);
            var folders = new[] { localAppDataFolder, appDataFolder, commonAppDataFolder };

            foreach (var licenseFolder in folders)
            {
                if (_fileSystem.Directory.Exists(licenseFolder))
                {
                    try
                    {
                        // Deletes recursively; a failure is traced as an error and the next folder
                        // is still tried.
                        _fileSystem.Directory.Delete(licenseFolder, true);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(e.ToString());
                    }
                }
            }
        }

        // This is used by file association handling
        private void EnsureXamlIconFile(UpdateManager mgr)
        {
            Safe(() =>
            {
                // Searches every subfolder of the root. With no match the path is null, the copy
                // throws, and Safe traces it.
                var sourcePath = GetXamlIcoFile(mgr.RootAppDirectory);
                var destinationPath = Path.Combine(mgr.RootAppDirectory, XamlIcoFileName);
                // When the chosen file already is the root copy, the case-insensitive comparison
                // skips copying a file onto itself.
                if (!string.Equals(sourcePath, destinationPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    File.Copy(sourcePath, destinationPath, true);
                }
            });
        }

        private void AddFileAssociation(UpdateManager mgr)
        {
            Safe(() =>
            {
                _registryService.Set(RegistryType.HKCU, XamlRegistryKey, DefaultKeyName, StudioProgId);

                // The open command targets the Studio file name inside the Squirrel root
                // directory, not the path taken from the entry assembly.
                var exePath = Path.Combine(mgr.RootAppDirectory, _studioExecutableInfo.Name);
                var iconPath = Path.Combine(mgr.RootAppDirectory, XamlIcoFileName);
                _registryService.Set(RegistryType.HKCU, s_studioProgIdRegistryKey, DefaultKeyName, "UiPath Studio project");
                _registryService.Set(RegistryType.HKCU, s_studioProgIdRegistryKey + @"\DefaultIcon", DefaultKeyName, iconPath);
                // For a root <root> and Studio file <exe>, this writes "<root>\<exe>" "%1".
                // Windows replaces %1 with the opened file, and the quotes keep paths with spaces
                // as one argument.
                _registryService.Set(RegistryType.HKCU, s_studioProgIdRegistryKey + @"\shell\open\command", DefaultKeyName, "\"" + exePath + "\" \"%1\"");

                // Set FEATURE_BROWSER_EMULATION in HKCU (https://msdn.microsoft.com/en-us/library/ie/ee330741(v=vs.85).aspx#browser_emulation)

                _registryService.Set(RegistryType.HKCU,
                                     @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                                     _studioExecutableInfo.Name,                                                                            //Value name
                                     11000);                                                                                                //0x2af8 - IE 11 Edge mode
            }, LocalizationResources.ExceptionMessages.UpdateAddFileAssociationFailure);
        }

        private void RemoveFileAssociation()
        {
            // The ProgId subtree is deleted without a check; a failure is traced with no message.
            Safe(() => _registryService.Delete(RegistryType.HKCU, s_studioProgIdRegistryKey));

            Safe(() =>
            {
                // The .xaml key is removed only while it still names Studio's ProgId (ignoring
                // case), so an association set by another program is kept.
                var registeredProgId = _registryService.Get<string>(RegistryType.HKCU, XamlRegistryKey);
                if (string.Equals(registeredProgId, StudioProgId, StringComparison.OrdinalIgnoreCase))
                {
                    _registryService.Delete(RegistryType.HKCU, XamlRegistryKey);
                }
            }, LocalizationResources.ExceptionMessages.UpdateRemoveFileAssociationFailure);
        }

        private void RemoveUnusedStubs(UpdateManager manager)
        {
            foreach (var stub in s_unusedStubs)
            {
                // Each stub is deleted on its own; a failure is traced with that stub's name and
                // the loop goes on.
                Safe(
                    () => File.Delete(Path.Combine(manager.RootAppDirectory, stub)),
                    string.Format(LocalizationResources.ExceptionMessages.UpdateCanNotRemoveStub, stub));
            }
        }

        private void RepairExtensions()
        {
            foreach (var extension in s_extensionsToRepair)
            {
                // For Chrome the arguments are "/Chrome /repair /silent". Each launch is wrapped
                // separately, so one failing extension does not stop the others.
                Safe(() => _appLauncherService.LaunchApplication(
                             _pathConstants.SetupExtensionsExecutable,
                             _pathConstants.NativeLibrariesFolder,
                             "/" + extension + " /repair /silent"),
                    string.Format(LocalizationResources.ExceptionMessages.UpdateCanNotRepairExtension, extension));
            }

            RepairOfficeExtensions();
        }

        private void RemoveExtensions()
        {
            // Only the Excel add-in is removed on uninstall.
            Safe(() => _toolsService.RemoveExcelAddIn());
        }

        private void RepairOfficeExtensions()
        {
            Safe(() => _toolsService.RepairExcelAddIn());
        }

        #region Helpers

        private string GetShortcutPath(string name)
        {
            // Builds a path from the Start Menu and Programs folders plus name + ".lnk", e.g.
            // "UiPath Studio" gives ...\UiPath Studio.lnk; nothing is created on disk.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                name + ".lnk");
        }

        private string GetXamlIcoFile(string rootPath)
        {
            // Sorted by ascending last-write time, so FirstOrDefault returns the oldest match, or
            // null when there is none.
            return Directory.EnumerateFiles(rootPath, XamlIcoFileName, SearchOption.AllDirectories)
                            .OrderBy(f => File.GetLastWriteTime(f))
                            .FirstOrDefault();
        }

        #endregion Helpers

        #region Private Static Methods

        /// <summary>
        /// Takes the shortcuts Squirrel reports for exeName in the Start Menu. The AppUserModelId
        /// is set only when one is given; then each shortcut is pointed at shortcutPath and saved.
        /// </summary>
        private static void AddShortcut(UpdateManager mgr, string exeName, string shortcutPath, string appUserModelId)
        {
            Safe(() =>
            {
                var shortcuts = mgr.GetShortcutsForExecutable(exeName, ShortcutLocations);
                foreach (var shortcut in shortcuts)
                {
                    if (!string.IsNullOrEmpty(appUserModelId))
                    {
                        shortcut.Value.SetAppUserModelId(appUserModelId);
                    }

                    shortcut.Value.ShortCutFile = shortcutPath;
                    shortcut.Value.Save();
                }
            });
        }

        /// <summary>
        /// Runs the action and turns any exception into a trace warning of errorMessage + " : " +
        /// exception; with no message the text starts with " : ".
        /// </summary>
        private static void Safe(Action action, string errorMessage = null)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(errorMessage + " : " + ex);
            }
        }

        /// <summary>
        /// Same as Safe, but returns default(T) on failure, which a caller cannot tell apart from a
        /// real default result.
        /// </summary>
        private static T Safe<T>(Func<T> func, string errorMessage = null)
        {
            try
            {
                return func.Invoke();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(errorMessage + " : " + ex);
            }

            return default;
        }

        #endregion Private Static Methods

        #endregion Shortcuts and File Association

        #region Browser Invocation

        /// <summary>
        /// Passes the Studio executable's folder with isCommunityInstallation true; exceptions are
        /// traced as errors, not rethrown into the Squirrel hook.
        /// </summary>
        private void RemoveBrowserInvocation()
        {
            try
            {
                var studioInstallLocation = Path.GetDirectoryName(_studioExecutableInfo.Path);
                new BrowserInvocationCustomActions().OnUninstall(studioInstallLocation, isCommunityInstallation: true);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// Same folder and flag as the uninstall path; runs last in OnInitialInstall, and a failure
        /// is only traced.
        /// </summary>
        private void InstallBrowserInvocation()
        {
            try
            {
                var studioInstallLocation = Path.GetDirectoryName(_studioExecutableInfo.Path);
                new BrowserInvocationCustomActions().OnInstall(studioInstallLocation, isCommunityInstallation: true);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// Same folder and flag; runs last in OnAppUpdate, and a failure is only traced.
        /// </summary>
        private void UpdateBrowserInvocation()
        {
            try
            {
                var studioInstallLocation = Path.GetDirectoryName(_studioExecutableInfo.Path);
                new BrowserInvocationCustomActions().OnUpdate(studioInstallLocation, isCommunityInstallation: true);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        #endregion
    }
}
