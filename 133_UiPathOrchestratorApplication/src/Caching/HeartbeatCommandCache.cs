/*
 * Keeps a short-lived copy of the command last sent to each robot, keyed by robot key and tenant,
 * on top of an IHeartbeatInternalCommandCache backing store. SetAsync flattens a RobotCommand and
 * the robot state into an InternalCachedRobotCommand stamped with a jittered expiry time.
 * GetOrDefaultAsync reads it back and drops it if that time has passed; otherwise it rebuilds a
 * RobotCommand whose Data is a NoneCommand. A configured CommandExpiration of zero turns both
 * reads and writes into no-ops. Set and remove failures are logged rather than thrown, while read
 * and clear errors reach the caller.
 */
using System;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Orchestrator.Application.Interfaces.Caching;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Model.Commands;
using UiPath.Orchestrator.Core.Model.Heartbeat;
using Abp.Dependency;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Options;

namespace UiPath.Orchestrator.Application.Caching
{
    /// <summary>
    /// Registered as a singleton, so one instance and its Random are shared by all concurrent
    /// callers.
    /// </summary>
    public class HeartbeatCommandCache : IHeartbeatCommandCache, IHeartbeatCommandCacheRemove, ISingletonDependency
    {
        private readonly IHeartbeatInternalCommandCache _cache;
        private readonly ILogger _logger;
        /// <summary>
        /// Read once from HeartbeatCacheOptions at construction.
        /// </summary>
        private readonly TimeSpan _expirationTime;

        private readonly Random _rng;
        /// <summary>
        /// System.Random is not thread-safe, so every draw from _rng goes through this lock.
        /// </summary>
        private readonly object _rngLock = new object();

        public HeartbeatCommandCache(IHeartbeatInternalCommandCache cache, IOptions<HeartbeatCacheOptions> heartbeatCacheOptions, ILogger logger)
        {
            _logger = logger;
            _rng = new Random();
            _expirationTime = heartbeatCacheOptions.Value.CommandExpiration;
            _cache = cache;
        }

        public async Task<CachedRobotCommand> GetOrDefaultAsync(string robotKey, int tenantId)
        {
            if (_expirationTime.Ticks == 0)
            {
                // cache is disabled
                return null;
            }

            CachedRobotCommand ret = null;

            InternalCachedRobotCommand result = await _cache.GetOrDefaultAsync(robotKey, tenantId);

            if (result != null)
            {
                // Expiry is checked here instead of being left to the store. An expired entry is
                // deleted and the method returns null, the same as a miss.
                if (DateTime.UtcNow > result.ExpirationTime)
                {
                    await RemoveAsync(robotKey, tenantId);
                }
                else
                {
                    // Only the fields stored by SetAsync are restored. Data is always a
                    // NoneCommand, so a cache hit never carries the original command payload.
                    ret = new CachedRobotCommand
                    {
                        RobotState = result.RobotState,
                        RobotCommand = new RobotCommand
                        {
                            RobotKey = robotKey,
                            RobotName = result.RobotName,
                            RobotType = result.RobotType,
                            Username = result.Username,
                            MachineId = result.MachineId,
                            HasLicense = result.HasLicense,
                            ExecutionSettings = result.ExecutionSettings,
                            AuthSettings = result.AuthSettings,
                            IsExternalLicensed = result.IsExternalLicensed,
                            Data = new NoneCommand()
                        },
                        HostMachineName = result.HostMachineName
                    };
                }
            }

            return ret;
        }

        public async Task RemoveAsync(string robotKey, int tenantId)
        {
            // Removal is best effort: store errors are logged and swallowed, so callers, including
            // the expiry path in GetOrDefaultAsync, do not fail.
            try
            {
                await _cache.RemoveAsync(robotKey, tenantId);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to remove key from HeartbeatCommandCache", ex);
            }
        }

        public async Task RemoveAsync(string[] robotKeys, int tenantId)
        {
            try
            {
                await _cache.RemoveAsync(robotKeys, tenantId);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to remove key from HeartbeatCommandCache", ex);
            }
        }

        public async Task SetAsync(string robotKey, string hostMachineName, RobotCommand robotCommand, DataContracts.RobotState robotState, int tenantId)
        {
            if (_expirationTime.Ticks == 0)
            {
                // cache is disabled
                return;
            }

            long jitter;

            lock (_rngLock)
            {
                // Spreads expiry times so entries written together do not all lapse at once. With
                // E = expiration ticks / 10, jitter = E/2 minus a random value in [0, E), which
                // gives a range of (-E/2, E/2], about ±5%. For a 60 s expiration, E is 6 s, so the
                // expiry lands between roughly 57 and 63 s from now. The random range is capped at
                // int.MaxValue ticks (about 214.7 s) because Random.Next takes an int.
                jitter = (_expirationTime.Ticks / 10) / 2 - _rng.Next((int)Math.Min(_expirationTime.Ticks / 10, int.MaxValue));
            }

            try
            {
                await _cache.SetAsync(
                    robotKey,
                    tenantId,
                    new InternalCachedRobotCommand
                    {
                        RobotState = robotState,
                        Username = robotCommand.Username,
                        RobotName = robotCommand.RobotName,
                        RobotType = robotCommand.RobotType,
                        MachineId = robotCommand.MachineId,
                        ExecutionSettings = robotCommand.ExecutionSettings,
                        AuthSettings = robotCommand.AuthSettings,
                        HasLicense = robotCommand.HasLicense,
                        IsExternalLicensed =  robotCommand.IsExternalLicensed,
                        ExpirationTime = DateTime.UtcNow.Add(_expirationTime).AddTicks(jitter),
                        HostMachineName = hostMachineName
                    });
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to set key in HeartbeatCommandCache", ex);
            }
        }

        /// <summary>
        /// Unlike the other writes, errors from the store are not caught here.
        /// </summary>
        public async Task ClearAsync(int tenantId)
        {
            await _cache.ClearAsync(tenantId);
        }
    }
}
