/*
 * Turns robot license events into debug-level "RobotLicenses" log records. Both event kinds first
 * look up the tenant's name and drop the event when the tenant store has no match. They then hand
 * the actual writing to RunOnUowCompleted as a closure. Batch events of acquired and released
 * licenses flow through LogLicenseEvents and GetLogContextData. A single license event builds its
 * record inline with the same keys. A failing record is reported through the logger's Error
 * instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using Abp.MultiTenancy;
using Abp.Timing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Web;
using Castle.Core.Logging;
using LogLevel = NLog.LogLevel;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    internal sealed class RobotLicenseLogsEventHandler : IEventHandler<RobotLicenseEventData>, IEventHandler<RobotLicenseLogEventData>
    {
        /// <summary>
        /// Values written under the "action" key: acquired licenses log as Insert, released ones as
        /// Delete.
        /// </summary>
        private const string InsertAction = "Insert";
        private const string DeleteAction = "Delete";
        private readonly IUiPathLogger _logger;
        private readonly ITenantStore _tenantStore;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public RobotLicenseLogsEventHandler(
            ILogger logger,
            ITenantStore tenantStore,
            IUnitOfWorkManager unitOfWorkManager)
        {
            // The injected logger must implement IUiPathLogger, or construction fails with
            // InvalidCastException.
            _logger = (IUiPathLogger)logger;
            _tenantStore = tenantStore;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public void HandleEvent(RobotLicenseEventData eventData)
        {
            IReadOnlyList<UiRobotLicense> acquiredLicenses = eventData.AcquiredLicenses;
            IReadOnlyList<UiRobotLicense> releasedLicenses = eventData.ReleasedLicenses;

            // When both lists are empty, nothing is logged and no tenant lookup happens.
            if (acquiredLicenses.Count <= 0 && releasedLicenses.Count <= 0)
            {
                return;
            }

            // One tenant is used for the whole event, taken from the first acquired license or, if
            // none were acquired, the first released one. For example, no acquisitions and
            // releases for tenant 5 give tenant 5.
            int tenantId = acquiredLicenses.Count > 0 ? acquiredLicenses[0].TenantId : releasedLicenses[0].TenantId;
            TenantInfo tenant = _tenantStore.Find(tenantId);
            if (tenant == null)
            {
                return;
            }
            string tenantName = tenant.TenancyName;

            // The closure captures both lists and the resolved tenant name, so the lookup happens
            // now while the writing is deferred.
            _unitOfWorkManager.RunOnUowCompleted(() =>
            {
                if (acquiredLicenses.Count > 0)
                {
                    LogLicenseEvents(acquiredLicenses, tenantName, InsertAction);
                }

                if (releasedLicenses.Count > 0)
                {
                    LogLicenseEvents(releasedLicenses, tenantName, DeleteAction);
                }
            });
        }

        public void HandleEvent(RobotLicenseLogEventData eventData)
        {
            TenantInfo tenant = _tenantStore.Find(eventData.TenantId);
            if (tenant == null)
            {
                return;
            }
            string tenantName = tenant.TenancyName;

            _unitOfWorkManager.RunOnUowCompleted(() =>
            {
                try
                {
                    // A set EndDate marks the license as ended and logs it as Delete; a null
                    // EndDate logs it as Insert.
                    string actionString = eventData.EndDate.HasValue ? DeleteAction : InsertAction;
                    string messageString = new JObject(new JProperty("message", "RobotLicenses")).Value<object>().ToString();

                    var requestContextData = new RequestContextData("RobotLicenses")
                    {
                        ["robotType"] = eventData.RobotType,
                        ["robotId"] = eventData.RobotId,
                        ["scope"] = eventData.Scope,
                        ["tenantId"] = eventData.TenantId,
                        ["action"] = actionString,
                        ["tenantName"] = tenantName,
                        ["startDate"] = eventData.StartDate,
                        ["slots"] = eventData.Slots,
                        ["endDate"] = eventData.EndDate,
                        Message = messageString,
                        LogLevel = LogLevel.Debug,
                        TimeStamp = Clock.Now,
                    };

                    _logger.WriteLog(requestContextData);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            });
        }

        /// <summary>
        /// The endDate key always takes the passed value. In the batch path that value is the
        /// batch's logging time, even for Insert. A batch inserted at 10:00 gets endDate 10:00.
        /// </summary>
        private static RequestContextData GetLogContextData(UiRobotLicense robotLicense, string tenantName, string actionString, DateTime endDateProperty)
        {
            return new RequestContextData("RobotLicenses")
            {
                ["robotType"] = robotLicense.RobotType,
                ["robotId"] = robotLicense.RobotId,
                ["scope"] = robotLicense.Scope,
                ["tenantId"] = robotLicense.TenantId,
                ["action"] = actionString,
                ["tenantName"] = tenantName,
                ["startDate"] = robotLicense.Timestamp,
                ["slots"] = robotLicense.Slots,
                ["endDate"] = endDateProperty
            };
        }

        private void LogLicenseEvents(IEnumerable<UiRobotLicense> robotLicenses, string tenantName, string actionString)
        {
            // The message text and timestamp are computed once per batch, so every record in it
            // shares one TimeStamp and one endDate.
            string messageString = new JObject(new JProperty("message", "RobotLicenses")).Value<object>().ToString();
            DateTime timeStamp = Clock.Now;
            foreach (UiRobotLicense robotLicense in robotLicenses)
            {
                // The try sits inside the loop, so one failing license is logged and the remaining
                // ones are still written.
                try
                {
                    var requestContextData = GetLogContextData(robotLicense, tenantName, actionString, timeStamp);
                    requestContextData.Message = messageString;
                    requestContextData.LogLevel = LogLevel.Debug;
                    requestContextData.TimeStamp = timeStamp;

                    _logger.WriteLog(requestContextData);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }
    }
}
