/*
 * Stores a UsageHistory as JSON at the path given by IPathConstants and keeps it cached in memory.
 * Construction runs Initialize, which loads the history, records the first launch day, counts each
 * new UTC day of use once, and saves the result straight back. LoadUsageHistory reads the file
 * only when nothing is cached yet, and SaveUsageHistory updates the cache before writing. Read and
 * write failures are traced and swallowed, so callers always get a history object.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Contracts.Configuration;
using System.IO.Abstractions;

namespace UiPath.Studio.Shell.Services
{
    public class UsageHistoryService : IUsageHistoryService
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _filePath;
        private UsageHistory _usageHistoryCache;

        public UsageHistoryService(IPathConstants pathConstants, IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            _filePath = pathConstants.UsageHistoryFilePath;
            Initialize();
        }

        private void Initialize()
        {
            var usageHistory = LoadUsageHistory();
            var currentDay = DateTime.UtcNow.Date;
            // Set only when no first launch has been recorded yet.
            usageHistory.FirstStudioLaunch ??= currentDay;
            // Example: last use yesterday with a count of 5 sets today and raises the count to 6;
            // a second launch on the same UTC day leaves both as they are.
            if (usageHistory.LastStudioUseDay == null || usageHistory.LastStudioUseDay.Value.Date < currentDay)
            {
                usageHistory.LastStudioUseDay = currentDay;
                usageHistory.NumberOfDistinctUsageDays++;
            }
            SaveUsageHistory(usageHistory);
        }

        public UsageHistory LoadUsageHistory()
        {
            // Once cached, the file is not read again and callers share the same instance, so
            // changes to the returned object show up in the cache even before a save.
            if (_usageHistoryCache != null)
                return _usageHistoryCache;

            if (!_fileSystem.File.Exists(_filePath))
            {
                _usageHistoryCache = new UsageHistory();
                return _usageHistoryCache;
            }

            try
            {
                using (var file = _fileSystem.File.OpenText(_filePath))
                {
                    var serializer = new JsonSerializer();
                    // A deserialization that yields null or another type is replaced by a new
                    // default history.
                    return _usageHistoryCache = serializer.Deserialize(file, typeof(UsageHistory)) as UsageHistory ?? new UsageHistory();
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            // After a failed read, the default history is cached, so the next save overwrites the
            // unreadable file.
            return _usageHistoryCache = new UsageHistory();
        }

        public void SaveUsageHistory(UsageHistory usageHistory)
        {
            // The cache is updated before writing, so it holds the new value even when the write
            // fails.
            _usageHistoryCache = usageHistory;
            try
            {
                using (var file = _fileSystem.File.CreateText(_filePath))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(file, usageHistory);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
}
