/*
 * Read-only webhook view of start-process arguments. The constructor rejects null, and each
 * property reads the wrapped arguments on access.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookStartProcessDto
    {
        private readonly StartProcessArgs _args;

        public WebhookStartProcessDto(StartProcessArgs args)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        /// <summary>
        /// Null when the arguments carry no release.
        /// </summary>
        public Guid? ReleaseKey => _args?.Release?.Key;
        public StartStrategy Strategy => _args.Strategy;
        /// <summary>
        /// Returns the wrapped sequence itself as it stands.
        /// </summary>
        public IEnumerable<long> RobotIds => _args.RobotIds;
        public int JobsCount => _args.JobsCount;
        public JobSource Source => _args.Source;
    }
}
