/*
 * Reads robot behavior settings from environment variables through an injected IEnvironment and
 * exposes them as typed properties. The constructor only wires up Lazy readers, so each variable
 * is read when its property is first used and is then cached for that instance; later changes to
 * the variable are not seen. Missing or unparsable values fall back to per-flag defaults, and a
 * boolean flag is true whenever its variable exists. Instance builds a shared object over the real
 * process environment, and ResetInstance drops it so the next access rereads everything.
 */
using System;
using System.Runtime.CompilerServices;
using static UiPath.Shared.ExceptionMethods;
using static UiPath.Shared.StringMethods;

namespace UiPath.Robot.Core
{
    public sealed class FeatureFlags
    {
        /// <summary>
        /// Names of the environment variables read by the constructor; each one is paired with a
        /// property of the same name.
        /// </summary>
        public class Constants
        {
            public const string UiPathPreLoadedExecutor = "UIPATH_PRE_LOADED_EXECUTOR";

            public const string UiPathPipPreviewSleep = "UIPATH_PIP2_PREVIEW_SLEEP_MSEC";

            public const string UiPathSessionTimeout = "UIPATH_SESSION_TIMEOUT";

            public const string UiPathPipSessionTimeout = "UIPATH_PIP_SESSION_TIMEOUT";

            public const string UiPathDisableNLog = "UIPATH_DISABLE_NLOG";

            public const string UiPathDisablePreLoadedExecutor = "UIPATH_DISABLE_PRE_LOADED_EXECUTOR";

            public const string UiPathSessionLegacy = "UIPATH_SESSION_LEGACY";

            public const string UiPathHeadlessWithUser = "UIPATH_HEADLESS_WITH_USER";

            public const string UiPathPreserveCredentialsCase = "UIPATH_PRESERVE_CREDENTIALS_CASE";

            public const string UiPathTraceWinToConsole = "UIPATH_TRACE_WIN_CONSOLE";

            public const string UiPathServerlessContext = "UIPATH_SERVERLESS_CONTEXT";

            public const string UiPathServerlessMultiJob = "UIPATH_SERVERLESS_MULTIJOB";

            public const string UiPathVerboseSessionLogging = "UIPATH_VERBOSE_SESSION_LOGGING";

            public const string UiPathFailedSessionScreenshots = "UIPATH_FAILED_SESSION_SCREENSHOTS";

            public const string UiPathRobotRunningTests = "UIPATH_ROBOT_RUNNING_TESTS";

            public const string UiPathHttpConnectionLifetime = "UIPATH_HTTP_CONNECTION_LIFETIME";
        }

        /// <summary>
        /// Fallback durations used when a timeout variable is missing, empty or not a valid
        /// non-negative whole number of seconds; 1800 seconds is 30 minutes.
        /// </summary>
        internal static class DefaultValues
        {
            public static TimeSpan UiPathSessionTimeout => TimeSpan.FromSeconds(60);

            public static TimeSpan UiPathPipSessionTimeout => TimeSpan.FromSeconds(180);

            public static TimeSpan UiPathHttpConnectionLifetime => TimeSpan.FromSeconds(1800);
        }

        /// <summary>
        /// Source of every variable value; tests can pass a substitute to control each flag.
        /// </summary>
        private readonly IEnvironment _reader;
        private readonly Lazy<int> _pipPreviewSleep;
        private readonly Lazy<int> _sessionScreenshotCount;

        private readonly Lazy<bool> _disableNlog;
        private readonly Lazy<bool> _disablePreloadedExecutor;
        private readonly Lazy<bool> _headlessWithUser;
        private readonly Lazy<bool> _sessionLegacy;
        private readonly Lazy<bool> _preserveCredentialsCase;

        private readonly Lazy<string> _preloadedExecutor;

        private readonly Lazy<TimeSpan> _sessionTimeout;
        private readonly Lazy<TimeSpan> _pipSessionTimeout;
        private readonly Lazy<TimeSpan> _httpConnectionLifetime;

        private readonly Lazy<bool> _traceWinToConsole;

        private readonly Lazy<bool> _serverlessContext;
        private readonly Lazy<bool> _serverlessMultiJob;
        private readonly Lazy<bool> _verboseSessionLogging;
        private readonly Lazy<bool> _runningTests;

        /// <summary>
        /// Shared object created on the first read of Instance; ResetInstance sets it back to null.
        /// </summary>
        private static FeatureFlags _instance;
        /// <summary>
        /// Building the object is cheap because nothing is read until a property is used.
        /// </summary>
        public static FeatureFlags Instance => _instance ??= new FeatureFlags(new EnvironmentImpl());

        public FeatureFlags(IEnvironment reader)
        {
            _reader = reader;

            // These integer flags default to 0 and 100 when the variable is missing or is not an
            // int.
            _pipPreviewSleep = LazyGetInt(Constants.UiPathPipPreviewSleep, 0);
            _sessionScreenshotCount = LazyGetInt(Constants.UiPathFailedSessionScreenshots, 100);

            // Each of these is true when the variable exists at all, whatever its value, so
            // "false" or "0" still turns it on.
            _disableNlog = LazyIsSet(Constants.UiPathDisableNLog);
            _disablePreloadedExecutor = LazyIsSet(Constants.UiPathDisablePreLoadedExecutor);
            _headlessWithUser = LazyIsSet(Constants.UiPathHeadlessWithUser);
            _sessionLegacy = LazyIsSet(Constants.UiPathSessionLegacy);
            _preserveCredentialsCase = LazyIsSet(Constants.UiPathPreserveCredentialsCase);

            // Null when the variable is not set; no default applies.
            _preloadedExecutor = LazyGetString(Constants.UiPathPreLoadedExecutor);

            // For example, UIPATH_SESSION_TIMEOUT=90 gives 90 seconds, and an unset variable gives
            // 60.
            _sessionTimeout = LazyTimeout(Constants.UiPathSessionTimeout, DefaultValues.UiPathSessionTimeout);
            _pipSessionTimeout = LazyTimeout(Constants.UiPathPipSessionTimeout, DefaultValues.UiPathPipSessionTimeout);
            _httpConnectionLifetime = LazyTimeout(Constants.UiPathHttpConnectionLifetime, DefaultValues.UiPathHttpConnectionLifetime);

            _traceWinToConsole = LazyIsSet(Constants.UiPathTraceWinToConsole);
            _serverlessContext = LazyIsSet(Constants.UiPathServerlessContext);
            _serverlessMultiJob = LazyIsSet(Constants.UiPathServerlessMultiJob);
            _verboseSessionLogging = LazyIsSet(Constants.UiPathVerboseSessionLogging);
            _runningTests = LazyIsSet(Constants.UiPathRobotRunningTests);
        }

        public string UiPathPreLoadedExecutor => _preloadedExecutor.Value;

        public int UiPathPipPreviewSleep => _pipPreviewSleep.Value;

        public int UiPathFailedSessionScreenshots => _sessionScreenshotCount.Value;

        public bool UiPathDisableNLog => _disableNlog.Value;

        public bool UiPathDisablePreLoadedExecutor => _disablePreloadedExecutor.Value;

        public bool UiPathSessionLegacy => _sessionLegacy.Value;

        public bool UiPathHeadlessWithUser => _headlessWithUser.Value;

        public bool UiPathPreserveCredentialsCase => _preserveCredentialsCase.Value;

        public TimeSpan UiPathSessionTimeout => _sessionTimeout.Value;

        public TimeSpan UiPathPipSessionTimeout => _pipSessionTimeout.Value;

        public TimeSpan UiPathHttpConnectionLifetime => _httpConnectionLifetime.Value;

        public bool UiPathTraceWinToConsole => _traceWinToConsole.Value;

        public bool UiPathServerlessContext => _serverlessContext.Value;

        public bool UiPathServerlessMultiJob => _serverlessMultiJob.Value;

        public bool UiPathVerboseSessionLogging => _verboseSessionLogging.Value;

        public bool UiPathRobotRunningTests => _runningTests.Value;

        private Lazy<string> LazyGetString(string name) => new(() => _reader.GetEnvironmentVariable(name));

        /// <summary>
        /// TryParse accepts negative numbers, so "-5" yields -5, while "abc" or null yields the
        /// default.
        /// </summary>
        private Lazy<int> LazyGetInt(string name, int defaultValue) => new(() => int.TryParse(_reader.GetEnvironmentVariable(name), out var value) ? value : defaultValue);

        private Lazy<bool> LazyIsSet(string name)
        {
            return new(() => _reader.GetEnvironmentVariable(name) != null);
        }

        private Lazy<TimeSpan> LazyTimeout(string name, TimeSpan defaultTimeout)
        {
            return new(() => GetTimeout(_reader.GetEnvironmentVariable(name), defaultTimeout));
        }

        /// <summary>
        /// Parses the value as whole seconds via uint.Parse. Null or empty returns the default
        /// without tracing; a value such as "abc" or "-1" makes uint.Parse throw, which is traced
        /// and also returns the default.
        /// </summary>
        private static TimeSpan GetTimeout(string timeout, TimeSpan defaultValue)
        {
            try
            {
                if (!timeout.IsNullOrEmpty())
                {
                    return TimeSpan.FromSeconds(uint.Parse(timeout));
                }
            }
            catch (Exception exception)
            {
                exception.Trace();
            }

            return defaultValue;
        }

        /// <summary>
        /// Clears the cached shared object so the next Instance access constructs a new one and
        /// rereads the environment.
        /// </summary>
        internal static void ResetInstance()
        {
            _instance = null;
        }
    }
}
