/*
 * Loads the application's JSON configuration from a file next to the app, caches it as a Config
 * object, and lets callers lay extra JSON over it. Get loads lazily on first use and after
 * Refresh, and falls back to a default Config when the file is absent or unreadable. Load and
 * merge failures are traced and held in _exception. The next Get passes that exception to
 * telemetry before returning the config, so reporting waits until the next Get call.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    internal class ConfigService : IConfigService
    {
        private readonly IFileSystemService _fileSystemService;
        private readonly IAppLocationProvider _appLocationProvider;
        private readonly Lazy<ITelemetryService> _telemetryService;
        private Config _config;
        /// <summary>
        /// Last load or merge failure waiting to be reported; cleared when passed to telemetry, and
        /// put back if sending throws.
        /// </summary>
        private Exception _exception;

        public ConfigService(Lazy<ITelemetryService> telemetryService, IFileSystemService fileSystemService, IAppLocationProvider appLocationProvider)
        {
            _telemetryService = telemetryService;
            _fileSystemService = fileSystemService;
            _appLocationProvider = appLocationProvider;
        }

        public bool IsDebugModeEnabled => Get().Settings.EnableDebugMode;

        public bool IsExecutionCacheEnabled => Get().Settings.EnableExecutionCache;

        public Config Get()
        {
            TrySendException();

            // A failed load still caches a default Config here, so the file is not read again
            // until Refresh clears the cache.
            return _config ??= TryLoadConfigFromFile() ?? new Config();
        }

        /// <summary>
        /// Only drops the cache; the file is read again lazily on the next Get.
        /// </summary>
        public void Refresh() => _config = null;

        public Config MergeWith(string jsonConfig)
        {
            try
            {
                var rootObject = GetConfigJsonObject() ?? new JObject();
                var mergedObject = JObject.Parse(jsonConfig);

                // Input values override file values, nulls in the input leave file values in
                // place, and arrays are unioned; e.g. file Settings.EnableDebugMode false merged
                // with input true gives true. The result is returned but not stored in _config.
                rootObject.Merge(mergedObject, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Ignore, MergeArrayHandling = MergeArrayHandling.Union });

                // The result is built from the file object with the input merged over it.
                return ToConfigFromJsonObject(rootObject);
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                _exception = e;
            }

            // On invalid JSON or a deserialization error, the unmerged cached or file config is
            // returned instead.
            return Get();
        }

        private IEnumerable<string> GetConfigFilePaths()
        {
            // Yields a single path; GetConfigJsonObject merges whatever this yields in order, with
            // later paths over earlier ones.
            yield return _appLocationProvider.GetAppRelativeLocation("config.json");
        }

        private Config TryLoadConfigFromFile()
        {
            try
            {
                return ToConfigFromJsonObject(GetConfigJsonObject());
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                _exception = e;
            }

            // Null tells Get to fall back to a default Config.
            return null;
        }

        private void TrySendException()
        {
            if (_exception == null)
            {
                return;
            }

            var e = _exception;
            _exception = null;

            try
            {
                // The returned task is not awaited, so only exceptions thrown synchronously reach
                // the catch.
                _telemetryService.Value.SendExceptionAsync(e);
            }
            catch
            {
                // Keep the exception for the next Get unless a newer one was recorded in the
                // meantime.
                if (_exception == null)
                {
                    _exception = e;
                }
            }
        }

        /// <summary>
        /// Null input gives null, which is how a missing file becomes a null from
        /// TryLoadConfigFromFile.
        /// </summary>
        private static Config ToConfigFromJsonObject(JObject mergedObject) => mergedObject?.ToObject<Config>(JsonSerializer.Create(GetSerializerSettings()));

        private JObject GetConfigJsonObject()
        {
            JObject mergedObject = null;

            foreach (var filePath in GetConfigFilePaths())
            {
                // Missing or unreadable files are skipped; if none is read, the method returns
                // null.
                if (!_fileSystemService.TryReadAllText(filePath, out var fileContent))
                {
                    continue;
                }

                var fileObject = JObject.Parse(fileContent);

                if (mergedObject == null)
                {
                    mergedObject = fileObject;
                }
                else
                {
                    mergedObject.Merge(fileObject, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Ignore, MergeArrayHandling = MergeArrayHandling.Union });
                }
            }

            return mergedObject;
        }

        /// <summary>
        /// Null JSON values are skipped during deserialization, so Config keeps its property
        /// defaults for them.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettings() => new() { NullValueHandling = NullValueHandling.Ignore };
    }
}
