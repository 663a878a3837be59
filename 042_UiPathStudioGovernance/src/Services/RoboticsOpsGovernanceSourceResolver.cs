/*
 * Decides the governance source from a per-profile cache file of policy JSON, and writes, reads
 * and deletes that file. The source is computed lazily once: the cached JSON is loaded into a
 * serializer from the factory, and the robotics-ops service's Source is returned only when that
 * serializer reports a valid cache; otherwise the result is null. Writing or clearing the cache
 * does not recompute it; ResetSource must be called before Source is evaluated again. File errors
 * are traced and swallowed.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.Contracts.Profile;
using UiPath.Shared.Configuration;
using UiPath.Studio.Governance.Services.Interfaces;
using UiPath.Studio.Orchestrator.RoboticsOps.Services;

using UiPath.Studio.Shared;
using UiPath.Shared;

namespace UiPath.Studio.Governance.Services
{
    public class RoboticsOpsGovernanceSourceResolver : IRoboticsOpsGovernanceSourceResolver, IGovernanceSourceResolver
    {
        private readonly IRoboticsOpsService _roboticsOpsService;
        private readonly Func<IRoboticsOpsGovernanceSerializer> _serializerFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IProfile _profile;
        /// <summary>
        /// Replaced by ResetSource; reading Source or HasSource runs GetSource at most once per
        /// Lazy instance.
        /// </summary>
        private Lazy<string> _lazySource;

        public RoboticsOpsGovernanceSourceResolver(IRoboticsOpsService roboticsOpsService, Func<IRoboticsOpsGovernanceSerializer> serializerFactory, IFileSystem fileSystem, IProfile profile)
        {
            _roboticsOpsService = roboticsOpsService;
            _serializerFactory = serializerFactory;
            _fileSystem = fileSystem;
            _profile = profile;

            ResetSource();
        }

        public string Source => _lazySource.Value;

        public bool HasSource => !string.IsNullOrEmpty(Source);

        public void Cache(string json)
        {
            try
            {
                // Deleting first means Cache(null) only removes the file, and the old file is gone
                // before any new write starts.
                ClearCache();

                if (json != null)
                {
                    _fileSystem.File.WriteAllText(GetRoboticsOpsCacheLocalFileName(), json);
                }
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(RoboticsOpsGovernanceSourceResolver) + "." + nameof(Cache));
            }
        }

        public void ClearCache()
        {
            _fileSystem.TryDeleteFile(GetRoboticsOpsCacheLocalFileName());
        }

        public string GetConfigJson()
        {
            return _roboticsOpsService.PolicyContent;
        }

        public string GetConfigJsonFromCache()
        {
            try
            {
                if (_fileSystem.File.Exists(GetRoboticsOpsCacheLocalFileName()))
                {
                    return _fileSystem.File.ReadAllText(GetRoboticsOpsCacheLocalFileName());
                }
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(RoboticsOpsGovernanceSourceResolver) + "." + nameof(GetConfigJsonFromCache));
            }

            return null;
        }

        public void ResetSource()
        {
            _lazySource = new Lazy<string>(GetSource);
        }

        public string GetRoboticsOpsCacheLocalFileName()
        {
            // The profile key keeps caches apart per profile, e.g. a key of work gives the
            // configured path followed by .work.cache.
            return $"{UserConfiguration.RoboticsOpsLocalGoveranceFilePath}.{_profile.ProfileKey}.cache";
        }

        private string GetSource()
        {
            try
            {
                var configJson = GetConfigJsonFromCache();

                if (string.IsNullOrEmpty(configJson))
                {
                    return null;
                }

                var serializer = _serializerFactory();
                serializer.Load(configJson);
                // The cached JSON only decides validity through its timestamp and signature; the
                // value returned is the service's Source, not the file content.
                if (serializer.IsCacheValid)
                {
                    return _roboticsOpsService.Source;
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps exceptions out of the Lazy, which would otherwise rethrow
                // the same exception on every later read.
                ex.Trace(nameof(RoboticsOpsGovernanceSourceResolver) + "." + nameof(GetSource));
            }

            return null;
        }
    }

}
