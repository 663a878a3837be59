/*
 * Checks a server for newer client versions, downloads the installer into a local updates folder
 * and runs it when the app exits. StartAsync polls in the background. Once a higher version is on
 * disk it marks the update available and shows a toast. ProcessUpdateOnStartup and
 * ProcessUpdateIfRequired later read that state and ask the user when to install. Choosing to
 * install renames the installer with a confirmed suffix, so the next start installs it without
 * asking. A one-slot semaphore stops a polling pass and the channel-change cleanup from touching
 * the folder at the same time, and every public entry point does nothing in integrated mode.
 */
using System.Threading.Tasks;
using Semver;
using System;
using System.Windows;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Windows;
using System.Diagnostics.CodeAnalysis;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using IOPath = System.IO.Path;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.ClipboardAI.Properties;
using Newtonsoft.Json;
using System.Linq;
using UiPath.UIAutomationNext.Extensions;
using System.Threading;
using UiPath.UIAutomationNext.Utils;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using System.IO;

namespace UiPath.ClipboardAI.Services;

internal class AutoUpdateManager : IAutoUpdateManager, IServiceInitializer
{
    /// <summary>
    /// Suffix added to an installer's name once the user chooses to install; IsLocalUpdateConfirmed
    /// looks for it and GetVersionFromFileName strips it before parsing.
    /// </summary>
    private const string ConfirmedUpdateFilePrefix = "_confirmed";
    /// <summary>
    /// Placeholders that GetUpdateMessage replaces in the message text sent by the server.
    /// </summary>
    private const string ProductNamePlaceholder = "[PRODUCT_NAME]";
    private const string NewVersionPlaceholder = "[NEW_VERSION]";
    private const string CurrentVersionPlaceholder = "[CRT_VERSION]";
    private const int DownloadTimeout = 600; // 10 minutes

    private readonly ISemaHttpClientBuilder _httpClientBuilder;
    private readonly IFileSystemService _fileSystemService;
    private readonly ITelemetryService _telemetryService;
    private readonly IProcessService _processService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IWindowManager _windowManager;
    private readonly IWindowsToastNotificationService _windowsToastNotificationService;
    private readonly IOperationModeService _operationModeService;
    private readonly ITaggedLogger _logger;
    /// <summary>
    /// Held around each polling pass and around the channel-change cleanup, so the updates folder
    /// is not deleted while a download or its JSON write is in progress.
    /// </summary>
    private readonly SemaphoreSlim _updateFileLock;

    /// <summary>
    /// Set in Initialize; UpdateNow and UpdateOnClose use it, so Initialize must run before either
    /// of them.
    /// </summary>
    private ISingleInstanceApp _app;
    private string _updateFilePath;
    private bool _isUpdateAvailable;
    /// <summary>
    /// Prevents a second subscription to the app's Exit event, which would launch the installer
    /// once per subscription.
    /// </summary>
    private bool _isRegisteredForUpdateOnClose;
    /// <summary>
    /// True after the user confirms an install; together with _updatePendingDateTime it silences
    /// the prompt for 12 hours.
    /// </summary>
    private bool _isUpdatePending;    
    private DateTime _updatePendingDateTime;
    /// <summary>
    /// Channel the current downloads belong to; CleanupIfRequired compares it with the live user
    /// setting to detect a change.
    /// </summary>
    private AutoUpdateChannel _updateChannel;

    public AutoUpdateManager(
        ISemaHttpClientBuilder builder,
        IFileSystemService fileSystemService,
        ITelemetryService telemetryService,
        IProcessService processService,
        IUserSettingsProvider userSettingsProvider,
        IWindowManager windowManager,
        IWindowsToastNotificationService windowsToastNotificationService,
        IOperationModeService operationModeService,
        ITaggedLoggerFactory loggerFactory)
    {
        _httpClientBuilder = builder;
        _fileSystemService = fileSystemService;
        _telemetryService = telemetryService;
        _processService = processService;
        _userSettingsProvider = userSettingsProvider;
        _windowManager = windowManager;
        _windowsToastNotificationService = windowsToastNotificationService;
        _operationModeService = operationModeService;
        _logger = loggerFactory.Create<AutoUpdateManager>();
        _updateFileLock = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// Needs both the flag and a path: before any download succeeds the path is still null, and
    /// ResetUpdateState clears the flag.
    /// </summary>
    public bool IsUpdateAvailable => _isUpdateAvailable && _updateFilePath != null;

    public string UpdateMessage { get; private set; }

    public string UpdateVersion { get; private set; }

    public string CurrentVersion => AppSettings.BuildVersion;

    public void Initialize(ServiceInitializerContext context)
    {
        _app = context.App;
    }

    public Task StartAsync()
    {

        // In integrated mode nothing polls, and the returned task is already complete.
        if (_operationModeService.IsIntegrated)
        {
            _logger.Debug?.Write($"{nameof(StartAsync)} ::: IntegratedMode - nothing to do -> EXIT");
            return Task.CompletedTask;
        }

        // The channel is read once here; CleanupIfRequired later compares the current setting with
        // this stored value.
        _updateChannel = _userSettingsProvider.UserSettings.AutoUpdateChannel;
        if (_updateChannel == AutoUpdateChannel.None)
        {
            _logger.Debug?.Write($"{nameof(StartAsync)} ::: {nameof(AutoUpdateChannel)} is None -> EXIT");
            return Task.CompletedTask;
        }

        // The loop runs on the thread pool, and the returned task completes only after an update
        // has been downloaded. A failed pass is sent to telemetry and retried an hour later.
        return Task.Run(async () =>
        {
            // The first check waits 5 seconds after start; later checks come one hour apart.
            await Task.Delay(TimeSpan.FromSeconds(5));

            while (true)
            {
                await _updateFileLock.WaitAsync();
                try
                {

                    // The Release channel uses the bare endpoint; any other channel value X is
                    // appended, giving clientVersion/X.
                    var relativeUrl = "clientVersion";
                    if (_updateChannel != AutoUpdateChannel.Release)
                    {
                        relativeUrl += $"/{_updateChannel}";
                    }

                    _logger.Debug?.Write($"{nameof(StartAsync)} ::: {nameof(AutoUpdateChannel)} is {_updateChannel} - check for updates");

                    using var client = _httpClientBuilder.CreateTransient();
                    var version = await client.GetAsync<ClientVersion>(relativeUrl, CancellationToken.None);

                    _logger.Debug?.Write($"{nameof(StartAsync)} ::: got response from server version={version?.Version}");

                    // Only a strictly higher server version leads to a download; a null response
                    // or an unparsable version counts as no update.
                    if (IsUpdateAvailableInternal(version))
                    {
                        if (await TryDownloadUpdateAsync(version))
                        {
                            // The flag is set only once the file is on disk, and the loop then
                            // ends, so this run makes no further checks or downloads.
                            _isUpdateAvailable = true;
                            UpdateMessage = GetUpdateMessage(version);
                            _windowsToastNotificationService.ShowToastNotification(UiPath_ClipboardAI.WindowsUpdateNotificationTitle, UiPath_ClipboardAI.WindowsUpdateNotificationMessage);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await _telemetryService.SendExceptionAsync(ex);
                }
                finally
                {
                    // Released before the hourly wait, so CleanupIfRequired can run between
                    // passes.
                    _updateFileLock.Release();
                }

                await Task.Delay(TimeSpan.FromHours(1));
            }
        });
    }

    /// <summary>
    /// Called at start. It finds the newest installer already on disk and, if it is newer than the
    /// running build, either installs it at once when it was confirmed earlier or asks the user.
    /// Returns true only when the app is shutting down to install.
    /// </summary>
    public bool ProcessUpdateOnStartup()
    {
        if (_operationModeService.IsIntegrated)
        {
            return false;
        }
        var text = GetLatestDownloadedUpdate();
        if (text == null)
        {
            return false;
        }
        // The JSON sidecar has the installer's name with a .json extension; without it there is no
        // message to show, so the update is ignored.
        var filePath = IOPath.ChangeExtension(text, "json");
        var clientVersionFromJson = GetClientVersionFromJson(filePath);
        if (clientVersionFromJson == null)
        {
            return false;
        }
        UpdateMessage = GetUpdateMessage(clientVersionFromJson);
        var versionFromFileName = GetVersionFromFileName(text);
        if (versionFromFileName == null || !SemVersion.TryParse(CurrentVersion, SemVersionStyles.Any, out var version))
        {
            return false;
        }
        // A downloaded version equal to or lower than the running one is not offered, e.g. 2.0.0
        // on disk while 2.0.0 runs.
        if (versionFromFileName.ComparePrecedenceTo(version) <= 0)
        {
            return false;
        }
        _isUpdateAvailable = true;
        _updateFilePath = text;
        UpdateVersion = versionFromFileName.ToString();
        // A confirmed file means the user has already chosen to install, so no prompt is shown.
        if (IsLocalUpdateConfirmed(text))
        {
            UpdateNow();
            return true;
        }
        return ProcessUpdateIfRequired();
    }

    /// <summary>
    /// Prompts the user unless there is nothing to offer or the user confirmed within the last 12
    /// hours. Immediate exits the app to install. OnStart only confirms the file so that the next
    /// start installs it. Any other answer leaves the state as it was, so the prompt can appear on
    /// a later call.
    /// </summary>
    public bool ProcessUpdateIfRequired()
    {
        if (_operationModeService.IsIntegrated)
        {
            return false;
        }
        if (!IsUpdateAvailable || (_isUpdatePending && !IsRemindMeLaterExpired()))
        {
            return false;
        }
        switch (_windowManager.ShowUpdateAvailable(UpdateVersion, UpdateMessage))
        {
            case InstallUpdateTiming.Immediate:
                UpdateNow();
                return true;
            case InstallUpdateTiming.OnStart:
                UpdateOnStart();
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// If the update channel setting differs from the one the downloads were made for, clears the
    /// update state and deletes the whole updates folder.
    /// </summary>
    public async Task CleanupIfRequired()
    {
        if (_operationModeService.IsIntegrated)
        {
            return;
        }
        await Task.Run(async () =>
        {
            // Quick check without the lock; most calls end here.
            if (_updateChannel == _userSettingsProvider.UserSettings.AutoUpdateChannel)
            {
                return;
            }

            // Checked again under the lock because another call may already have switched the
            // channel while this one was waiting.
            await _updateFileLock.WaitAsync();
            if (_updateChannel == _userSettingsProvider.UserSettings.AutoUpdateChannel)
            {
                _updateFileLock.Release();
                return;
            }

            // Updated before the deletion, so a concurrent call's second check sees the new
            // channel and leaves.
            _updateChannel = _userSettingsProvider.UserSettings.AutoUpdateChannel;
            try
            {
                ResetUpdateState();
                var downloadFolder = GetDownloadFolder();
                _fileSystemService.TryDeleteDirectory(downloadFolder, true);
            }
            finally
            {
                _updateFileLock.Release();
            }
        });
    }

    /// <summary>
    /// Marks the update pending, registers the installer launch on exit and forces the app to
    /// close; with no update available it does nothing.
    /// </summary>
    private void UpdateNow()
    {
        if (!IsUpdateAvailable)
        {
            return;
        }
        _isUpdatePending = true;
        UpdateOnClose();
        _app.ForceExit();
    }

    /// <summary>
    /// Returns null when the file can't be read or the JSON is malformed; only JsonException is
    /// caught here.
    /// </summary>
    private ClientVersion GetClientVersionFromJson(string path)
    {
        if (!_fileSystemService.TryReadAllText(path, out var content))
        {
            return null;
        }
        try
        {
            return JsonConvert.DeserializeObject<ClientVersion>(content);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Example: a confirmation 11 hours ago gives 11 and the prompt stays silent; one 13 hours ago
    /// gives 13 and the prompt returns.
    /// </summary>
    private bool IsRemindMeLaterExpired()
    {
        return (DateTime.UtcNow - _updatePendingDateTime).TotalHours > 12.0;
    }

    /// <summary>
    /// Substring test on the whole path, not only on the file name.
    /// </summary>
    private bool IsLocalUpdateConfirmed([DisallowNull] string filePath)
    {
        return filePath.Contains(ConfirmedUpdateFilePrefix);
    }

    /// <summary>
    /// Confirming first means _updateFilePath already points at the renamed file when the Exit
    /// handler reads it.
    /// </summary>
    private void UpdateOnClose()
    {
        ConfirmCurrentUpdate();
        if (_isRegisteredForUpdateOnClose)
        {
            return;
        }
        _app.Exit += delegate
        {
            // Reads _updateFilePath when the app exits, not at subscription time, so a later
            // rename is picked up.
            _processService.LaunchProcess(_updateFilePath, "/passive START_APP=1");
        };
        _isRegisteredForUpdateOnClose = true;
    }

    /// <summary>
    /// Renames the installer and its JSON sidecar to add the confirmed suffix and records the
    /// confirmation time. Example: UiPathClipboardAI_2_1_0.msi becomes
    /// UiPathClipboardAI_2_1_0_confirmed.msi, and the .json file is renamed to match. A path that
    /// is already confirmed only refreshes the time.
    /// </summary>
    private void ConfirmCurrentUpdate()
    {
        if (!IsUpdateAvailable)
        {
            return;
        }
        _isUpdatePending = true;
        _updatePendingDateTime = DateTime.UtcNow;
        if (IsLocalUpdateConfirmed(_updateFilePath))
        {
            return;
        }
        var downloadFolder = GetDownloadFolder();
        if (!_fileSystemService.TryGetFileNameWithoutExtension(_updateFilePath, out var fileName))
        {
            return;
        }
        var text = IOPath.Combine(downloadFolder, fileName + "_confirmed.msi");
        var path = IOPath.ChangeExtension(text, "json");
        _fileSystemService.TryMoveFile(_updateFilePath, text);
        _fileSystemService.TryMoveFile(IOPath.ChangeExtension(_updateFilePath, "json"), path);
        _updateFilePath = text;
    }

    /// <summary>
    /// IsUpdateAvailable turns false because the flag is cleared; UpdateMessage and
    /// _updatePendingDateTime keep their values.
    /// </summary>
    private void ResetUpdateState()
    {
        _isUpdateAvailable = false;
        _isRegisteredForUpdateOnClose = false;
        _updateFilePath = string.Empty;
        _isUpdatePending = false;
        UpdateVersion = string.Empty;
    }

    /// <summary>
    /// Only confirms and registers no Exit handler, so the install happens when
    /// ProcessUpdateOnStartup finds the confirmed file on the next start.
    /// </summary>
    private void UpdateOnStart()
    {
        ConfirmCurrentUpdate();
    }

    /// <summary>
    /// Reuses an installer already on disk for this version and otherwise downloads it. It then
    /// records the version and path and writes the server response as a JSON sidecar for later
    /// starts. Any exception goes to telemetry, followed by a 500 ms pause and a false result.
    /// </summary>
    private Task<bool> TryDownloadUpdateAsync(ClientVersion version)
    {
        return Retry<bool>.DoAsync(async () =>
        {
            try
            {
                // Preparing the path also deletes the other installers, every JSON sidecar and any
                // .tmp leftovers in the folder.
                var downloadFilePath = PrepareVersionPath(version.Version, "msi");
                if (!_fileSystemService.FileExists(downloadFilePath))
                {
                    if (!await DownloadFileAsync(version.DownloadUrl, downloadFilePath))
                    {
                        return false;
                    }
                }
                UpdateVersion = version.Version;
                _updateFilePath = downloadFilePath;
                var content = JsonConvert.SerializeObject(version);
                // The installer cleanup just removed every .json file, so the sidecar is normally
                // written afresh on each successful pass.
                var downloadJsonFilePath = PrepareVersionPath(version.Version, "json");
                if (!_fileSystemService.FileExists(downloadJsonFilePath))
                {
                    _fileSystemService.TryWriteAllText(downloadJsonFilePath, content);
                }
                return true;
            }
            catch (Exception ex)
            {
                await _telemetryService.SendExceptionAsync(ex);
                await Task.Delay(500);
                return false;
            }
        }, 0, 5, null, false, true);
    }

    /// <summary>
    /// Creates the folder, clears other files of this type and builds the name with dots turned
    /// into underscores, e.g. version 2.1.0 and type msi give UiPathClipboardAI_2_1_0.msi.
    /// </summary>
    private string PrepareVersionPath(string version, [DisallowNull] string fileType)
    {
        var downloadFolder = GetDownloadFolder();
        _fileSystemService.CreateDirectory(downloadFolder);
        var text = $"UiPathClipboardAI_{version.Replace('.', '_')}.{fileType}";
        Cleanup(downloadFolder, fileType, text);
        return IOPath.Combine(downloadFolder, text);
    }

    /// <summary>
    /// Picks the installer with the highest version in the updates folder; names that don't parse
    /// as a version are skipped, and null means none was found.
    /// </summary>
    private string GetLatestDownloadedUpdate()
    {
        var downloadFolder = GetDownloadFolder();
        if (_fileSystemService.TryGetFiles(downloadFolder, "UiPathClipboardAI*.msi", out var files))
        {
            var array = (from v in (from f in files
                                    select new
                                    {
                                        filePath = f,
                                        version = GetVersionFromFileName(f)
                                    }).Where(v => v.version != null)
                         select v).ToArray();
            if (array.Length != 0)
            {
                var maxVersion = array.Max(v => v.version);
                return array.First(v => v.version == maxVersion).filePath;
            }
        }
        return null;
    }

    /// <summary>
    /// Example: UiPathClipboardAI_2_1_0_confirmed.msi loses the suffix. The text from the first
    /// underscore to the last dot is _2_1_0, trimming underscores leaves 2_1_0, and replacing
    /// underscores gives 2.1.0. Returns null for an empty name or text SemVersion can't parse.
    /// </summary>
    private SemVersion GetVersionFromFileName(string filePath)
    {
        var fileName = _fileSystemService.GetFileNameSafe(filePath);
        if (string.IsNullOrEmpty(fileName))
        {
            return null;
        }
        var text = fileName.Replace(ConfirmedUpdateFilePrefix, "");
        var num = text.IndexOf('_');
        var num2 = text.LastIndexOf('.');
        if (num != -1 && num2 != -1 && SemVersion.TryParse(text.Substring(num, num2 - num).Trim().Trim('_')
                .Replace("_", "."), SemVersionStyles.Any, out var version))
        {
            return version;
        }
        return null;
    }

    /// <summary>
    /// Deletes every product file of the given type except fileNameToSkip, comparing file names
    /// only. For msi it also deletes all .json files, and it always deletes all .tmp files, so an
    /// interrupted download never survives.
    /// </summary>
    private void Cleanup(string path, [DisallowNull] string fileType, string fileNameToSkip)
    {
        if (_fileSystemService.TryGetFiles(path, "UiPathClipboardAI*." + fileType, out var files))
        {
            files.ForEach(delegate (string f)
            {
                if (_fileSystemService.GetFileNameSafe(f) != fileNameToSkip)
                {
                    _fileSystemService.TryDeleteFile(f);
                }
            });
        }
        if (fileType.Equals("msi") && _fileSystemService.TryGetFiles(path, "*.json", out var files2))
        {
            files2.ForEach(delegate (string f)
            {
                _fileSystemService.TryDeleteFile(f);
            });
        }
        if (_fileSystemService.TryGetFiles(path, "*.tmp", out var files3))
        {
            files3.ForEach(delegate (string f)
            {
                _fileSystemService.TryDeleteFile(f);
            });
        }
    }

    private async Task<bool> DownloadFileAsync(string downloadUrl, string filePath)
    {
        //Download to temp file first to avoid partially downloaded/corrupted files.
        //If the download succeeds, the temp file is renamed to "UiPathClipboardAI_{version}.msi".
        var downloadTo = filePath + ".tmp";
        // Exceptions from the request or the copy pass to TryDownloadUpdateAsync; the result is
        // whether the final rename succeeded.
        using (var client = CreateBlobStorageHttpClient())
        using (var s = client.GetStreamAsync(downloadUrl))
        using (var fs = new FileStream(downloadTo, System.IO.FileMode.OpenOrCreate))
        {
            await s.Result.CopyToAsync(fs);
        }
        return _fileSystemService.TryMoveFile(downloadTo, filePath);
    }

    /// <summary>
    /// Blob storage downloads are made without authentication and with the DownloadTimeout limit,
    /// unlike the default client used for the version check.
    /// </summary>
    private IHttpClient CreateBlobStorageHttpClient()
    {
        return _httpClientBuilder.CreateTransient(new HttpClientOptions
        {
            RequiresAuthentication = false,
            RetryOnUnauthorized = false,
            BaseAddressType = BaseAddressType.BlobStorage,
            Timeout = TimeSpan.FromSeconds(DownloadTimeout)
        });
    }

    /// <summary>
    /// Example: server 2.1.0 against running 2.0.5 gives true; equal versions, or either side
    /// failing to parse, give false.
    /// </summary>
    private bool IsUpdateAvailableInternal(ClientVersion version)
    {
        if (string.IsNullOrEmpty(version?.Version))
        {
            return false;
        }
        if (!SemVersion.TryParse(version.Version, SemVersionStyles.Any, out var version2) ||
            !SemVersion.TryParse(CurrentVersion, SemVersionStyles.Any, out var version3))
        {
            return false;
        }
        return version2.ComparePrecedenceTo(version3) > 0;
    }

    /// <summary>
    /// Replaces the product-name, new-version and current-version placeholders in the message
    /// supplied by the server.
    /// </summary>
    private string GetUpdateMessage(ClientVersion version)
    {
        return version.Message.Replace(ProductNamePlaceholder, "Clipboard AI").Replace(NewVersionPlaceholder, version.Version).Replace(CurrentVersionPlaceholder, CurrentVersion);
    }

    /// <summary>
    /// Fixed .updates subfolder under the app's settings folder; every file this class handles
    /// lives there.
    /// </summary>
    private static string GetDownloadFolder()
    {
        return IOPath.Combine(AppSettingsSema.GetFolderPath(), ".updates");
    }
}
