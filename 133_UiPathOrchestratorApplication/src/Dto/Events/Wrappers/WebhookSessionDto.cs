/*
 * Presents session update event data to webhook payloads, reading each value from the wrapped
 * event on access and keeping property names unchanged in JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
    public class WebhookSessionDto
    {
        private readonly SessionUpdatedEventData _eventData;
        public WebhookSessionDto(SessionUpdatedEventData eventData)
        {
            // No null check is made here, so a null event fails on the first property read.
            _eventData = eventData;
        }
        public long SessionId => _eventData.SessionId;
        /// <summary>
        /// A missing robot id is serialized as 0.
        /// </summary>
        public long RobotId => _eventData.RobotId.GetValueOrDefault();
        public string HostMachineName => _eventData.HostMachineName;
        public RobotState State => _eventData.State;
        public DateTime ReportingTime => _eventData.ReportingTime;
        public bool IsUnresponsive => _eventData.IsUnresponsive;
        public LicenseErrorCode? LicenseErrorCode => _eventData.LicenseErrorCode;
    }
}
