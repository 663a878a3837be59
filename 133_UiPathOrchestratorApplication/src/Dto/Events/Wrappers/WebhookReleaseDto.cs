/*
 * Read-only webhook view of a release. Scalar properties read the wrapped object on each access,
 * and the environment, when present, is wrapped in its own webhook view.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application.Dto.Releases;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookReleaseDto
    {
        private readonly ReleaseDto _wrapped;

        public WebhookReleaseDto(ReleaseDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;
        public string Key => _wrapped.Key;
        public string ProcessKey => _wrapped.ProcessKey;
        public string ProcessVersion => _wrapped.ProcessVersion;
        public string Name => _wrapped.Name;
        public string Description => _wrapped.Description;
        public bool IsLatestVersion => _wrapped.IsLatestVersion;
        public long? EnvironmentId => _wrapped.EnvironmentId;
        /// <summary>
        /// Null when no environment is attached; otherwise a new wrapper is built on each read.
        /// </summary>
        public WebhookEnvironmentDto Environment => _wrapped.Environment == null ? null : new WebhookEnvironmentDto(_wrapped.Environment);

        /// <summary>
        /// Unlike the job view, this view has no large-data switch, so input arguments are always
        /// built through RawJson.Create.
        /// </summary>
        public JValue InputArguments => RawJson.Create(_wrapped.InputArguments);
    }
}
