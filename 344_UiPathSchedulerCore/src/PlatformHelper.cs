/*
 * Supplies host facts: the machine name, read once on first use and replaced by a fixed fallback
 * name if the lookup throws, and a processor count clamped to at least one.
 */
using System;
using NLog;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core
{
    public static class PlatformHelper
    {
        private const string ServiceHostNameDefault = "ServiceHostName";
        private static readonly ILogger _logger = LogManager.GetLogger(typeof(PlatformHelper).Namespace);
        private static readonly Lazy<string> _hostMachineName = new(() =>
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception ex)
            {
                _logger.Exception(ex, $"Error while resolving host machine name");
                return ServiceHostNameDefault;
            }
        });

        internal static int ProcessorCount { get; } = Math.Max(1, Environment.ProcessorCount);
        internal static string ServiceHostName => _hostMachineName.Value;
    }
}
