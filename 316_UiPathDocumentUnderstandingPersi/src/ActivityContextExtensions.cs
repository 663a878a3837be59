using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UiPath.Api;
using UiPath.Robot.Activities.Api;
using Resources = UiPath.DocumentUnderstanding.Persistence.Properties.UiPath_DocumentUnderstanding_Persistence;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    ///     Activty context extension helpers
    /// </summary>
    internal static class ActivityContextExtensions
    {
        /// <summary>
        /// helper for accessing IWorkflowRuntime extension
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IWorkflowRuntime GetWorkflowRuntime(this ActivityContext context)
        {
            return context.GetExtension<IWorkflowRuntime>();
        }

        /// <summary>
        /// helper for accessing IExecutorRuntime extension
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IExecutorRuntime GetExecutorRuntime(this ActivityContext context)
        {
            return context.GetExtension<IExecutorRuntime>();
        }

        /// <summary>
        /// Get the value from activity InArgument or the default value, if not pass
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <param name="source"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(this ActivityContext context, InArgument<T> source, T defaultValue)
        {
            var value = defaultValue;
            // An argument with no bound expression counts as not passed, so the default is used. A
            // bound expression that evaluates to null returns null, not the default.
            if (source?.Expression != null)
                value = source.Get(context);
            return value;
        }

        /// <summary>
        /// Get a non-null, non-empty value from input argument
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inArgument"></param>
        /// <param name="context"></param>
        /// <param name="allowEmpty"></param>
        /// <returns></returns>
        public static T GetIfNotNullOrEmpty<T>(this InArgument<T> inArgument,
            ActivityContext context, bool allowEmpty = false) where T : class
        {
            var value = inArgument.Get(context);
            if (value == null)
                return null;
            // Unless allowEmpty is set, a blank string comes back as
            // null, and whitespace-only text counts as empty.
            if (!allowEmpty && value is string text && string.IsNullOrWhiteSpace(text))
                return null;
            return value;
        }

        /// <summary>
        ///     Create an Orchestrator client form activity context
        /// </summary>
        /// <param name="context"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="folderPath"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static OrchestratorClient GenerateClientFromContext(this ActivityContext context, int timeoutMs,
            string folderPath, CancellationToken cancellationToken)
        {
            var workflowRuntime = context != null ? context.GetWorkflowRuntime() : null;
            var executorRuntime = context != null ? context.GetExecutorRuntime() : null;

            // GetOrchestratorUrl throws InvalidOperationException when the runtime has no
            // configuration URL, so no client is built without one.
            var orchestratorUrl = context != null ? context.GetOrchestratorUrl() : null;
            var headers = GetHeaders(workflowRuntime, folderPath);

            // The timeout is in milliseconds, so 30000 gives a 30 second client timeout.
            var timeout = TimeSpan.FromMilliseconds(timeoutMs);
            // The cancellation token only reaches the token request on executors that report
            // AccessProviderV3.
            var authentication = GetAuthentication(executorRuntime, workflowRuntime, cancellationToken);

            return new OrchestratorClient(new Uri(orchestratorUrl), authentication, timeout, headers);
        }

        /// <summary>
        /// Get [internal] authentication method from robot and workflow runtime
        /// </summary>
        /// <param name="executorRuntime"></param>
        /// <param name="workflowRuntime"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static IRequestAuthentication GetAuthentication(IExecutorRuntime executorRuntime,
            IWorkflowRuntime workflowRuntime, CancellationToken cancellationToken = default)
        {
            switch (executorRuntime)
            {
                // The executor runtime must implement IHasFeature, or these casts throw
                // InvalidCastException. Bearer tokens are used only when AccessProviderV2 is
                // reported, and V3 adds a cancellable token request.
                case var runtime when
                    runtime != null && runtime.HasFeature("AccessProviderV2"):
                    return runtime.HasFeature("AccessProviderV3")
                        ? new BearerTokenAuthentication(refresh =>
                            runtime.AccessProvider.GetAccessToken("Orchestrator", refresh, cancellationToken))
                        : new BearerTokenAuthentication(refresh =>
                            runtime.AccessProvider.GetAccessToken("Orchestrator", refresh));
                default:
                    // Otherwise the robot id is sent as the robot key. The whole expression is
                    // null when there is no workflow runtime.
                    return new RobotKeyAuthentication(workflowRuntime?.RobotSettings.RobotId.ToString());
            }
        }

        /// <summary>
        ///     helper to get the Orchestrator URL from context
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static string GetOrchestratorUrl(this ActivityContext context)
        {
            var orchestratorSettings = context?.GetWorkflowRuntime()?.OrchestratorSettings;
            var orchestratorUrl = orchestratorSettings?.ConfigurationUrl;
            // A whitespace-only URL counts as missing.
            if (string.IsNullOrWhiteSpace(orchestratorUrl))
                throw new InvalidOperationException(Resources.ServiceError);

            return orchestratorUrl;
        }

        /// <summary>
        ///     Helper to get the async cancellation token source from async context
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CancellationTokenSource GetCTS(
            this AsyncCodeActivityContext context)
        {
            // UserState must hold the CancellationTokenSource stored when the activity began. Any
            // other value gives null.
            return context.UserState as CancellationTokenSource;
        }

        /// <summary>
        ///     Helper to get the async cancellation token from async activity context
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CancellationToken GetCT(
            this AsyncCodeActivityContext context)
        {
            // Without a source this returns a default token, which never cancels.
            return context.GetCTS()?.Token ?? default;
        }

        /// <summary>
        ///     Get headers for /odata/Buckets/UiPath.Server.Configuration.OData.GetFileAccess request
        /// </summary>
        /// <param name="workflowRuntime"></param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        private static Dictionary<string, string> GetHeaders(IWorkflowRuntime workflowRuntime, string folderPath)
        {
            // ToDictionary copies the settings headers, so the folder header does not change the
            // runtime's own collection. Duplicate header keys would make ToDictionary throw
            // ArgumentException.
            var headers = workflowRuntime?.OrchestratorSettings?.GetHeaders()?
                .ToDictionary(h => h.Key, h => h.Value);

            headers ??= new Dictionary<string, string>();

            // The folder path is Base64 of its UTF-16LE bytes, so "A" becomes bytes 41 00, which
            // encodes as "QQA=". A null or empty path sends no header, and a folder header from
            // settings is overwritten.
            if (!string.IsNullOrEmpty(folderPath))
                headers["X-UIPATH-FolderPath-Encoded"] = Convert.ToBase64String(Encoding.Unicode.GetBytes(folderPath));

            return headers;
        }
    }
}
