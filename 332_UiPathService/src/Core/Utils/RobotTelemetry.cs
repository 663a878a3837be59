/*
 * Sends robot telemetry through a client built by TelemetryHelpers. It sends a
 * ServiceStartedTelemetryEvent when the host starts, and on request sends events and operations
 * stamped with the current Orchestrator connection. Every event and operation derives from one of
 * the two base classes. These add robot version, installation type, Orchestrator URL (marked
 * sensitive) and Orchestrator type as telemetry properties. WithContext fills the last two just
 * before the item is handed to the client.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using TelemetryClient;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Service.Impl;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Shared;
using Attr = TelemetryClient.Contracts.Attributes;

namespace UiPath.Service.Core.Utils
{
    public class RobotTelemetryClient : IRobotTelemetryClient, IHostedService
    {
        private readonly IOrchestratorState _orchestratorState;
        private readonly global::TelemetryClient.Contracts.ITelemetryClient _client;
        public static readonly string ContextName = "RobotTelemetryContext";

        public RobotTelemetryClient(IOrchestratorState orchestratorState)
        {
            _client = TelemetryHelpers.CreateTelemetryClient(TelemetryHelpers.RobotApplicationName);
            _orchestratorState = orchestratorState;
        }

        async Task IHostedService.StartAsync(CancellationToken cancellationToken)
        {
            TrackEvent(new ServiceStartedTelemetryEvent());
        }

        Task IHostedService.StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public IOperation StartOperation(RobotTelemetryOperationBase telemetryOperation)
        {
            // Client may be null; the null then reaches WithContext, which leaves Orchestrator and
            // OrchestratorType as empty strings.
            var operation = _client.StartOperation(telemetryOperation.WithContext(_orchestratorState.Client?.Settings));
            // Operations start marked as failed; a caller must set Success to true itself once the
            // work succeeds.
            operation.Success = false;
            return operation;
        }

        public void TrackEvent(RobotTelemetryEventBase telemetryEvent)
        {
            _client.TrackEvent(telemetryEvent.WithContext(_orchestratorState.Client?.Settings));
        }
    }

    public abstract class RobotTelemetryOperationBase : TelemetryOperation
    {
        public RobotTelemetryOperationBase(string operationName) : base(operationName, TelemetryHelpers.RobotContainerName)
        {

        }

        [Attr.TelemetryProperty]
        public string RobotVersion => AssemblyUtils.DeploymentVersion;

        /// <summary>
        /// Evaluated on each read from ServiceDeployment.IsPrivilegedService rather than captured
        /// when the operation is created.
        /// </summary>
        [Attr.TelemetryProperty]
        public static string InstallationType => ServiceDeployment.IsPrivilegedService ? "System service" : "User-mode service";

        [Attr.TelemetryProperty(Sensitive = true)]
        public string Orchestrator { get; private set; } = string.Empty;

        [Attr.TelemetryProperty]
        public string OrchestratorType { get; private set; } = string.Empty;

        /// <summary>
        /// Mutates this operation and returns it for chaining. Settings whose
        /// IsOrchestratorCommunityEdition is true give OrchestratorType "Community", otherwise
        /// "Enterprise". Null settings leave any earlier values in place.
        /// </summary>
        public RobotTelemetryOperationBase WithContext(IOrchestratorSettings orchestratorSettings)
        {
            if (orchestratorSettings != null)
            {
                Orchestrator = orchestratorSettings.ConfigurationUrl;
                OrchestratorType = orchestratorSettings.IsOrchestratorCommunityEdition ? "Community" : "Enterprise";
            }

            return this;
        }
    }
    /// <summary>
    /// Mirrors RobotTelemetryOperationBase for one-off events, with the same properties and the
    /// same WithContext rules.
    /// </summary>
    public abstract class RobotTelemetryEventBase : TelemetryEvent
    {
        public RobotTelemetryEventBase(string eventName) : base(eventName, TelemetryHelpers.RobotContainerName)
        {

        }

        [Attr.TelemetryProperty]
        public string RobotVersion => AssemblyUtils.DeploymentVersion;

        [Attr.TelemetryProperty]
        public static string InstallationType => ServiceDeployment.IsPrivilegedService ? "System service" : "User-mode service";

        [Attr.TelemetryProperty(Sensitive = true)]
        public string Orchestrator { get; private set; } = string.Empty;

        [Attr.TelemetryProperty]
        public string OrchestratorType { get; private set; } = string.Empty;

        public RobotTelemetryEventBase WithContext(IOrchestratorSettings orchestratorSettings)
        {
            if (orchestratorSettings != null)
            {
                Orchestrator = orchestratorSettings.ConfigurationUrl;
                OrchestratorType = orchestratorSettings.IsOrchestratorCommunityEdition ? "Community" : "Enterprise";
            }

            return this;
        }
    }

    public class JobStartTelemetryOperation : RobotTelemetryOperationBase
    {
        /// <summary>
        /// Fills the two properties known only at run time: true gives "foreground" and false gives
        /// "background", while TargetSession takes the enum member's name.
        /// </summary>
        public void SetRuntimeProperties(bool isForeground, TargetSession targetSession)
        {
            IsForegroundOrBackground = isForeground
                ? "foreground"
                : "background";

            TargetSession = targetSession.ToString();
        }

        [Attr.TelemetryProperty]
        public Guid JobId { get; }

        [Attr.TelemetryProperty]
        public string RobotType { get; }

        [Attr.TelemetryProperty(Sensitive = true)]
        public string RobotId { get; }

        [Attr.TelemetryProperty]
        public string IsForegroundOrBackground { get; private set; }

        [Attr.TelemetryProperty]
        public int ResumeVersion { get; }

        [Attr.TelemetryProperty]
        public string InitiatedBy { get;}

        [Attr.TelemetryProperty]
        public string TargetSession { get; private set; }
    }

    public class InstallPackageTelemetryOperation : RobotTelemetryOperationBase
    {
        /// <summary>
        /// The operation name is the name of the InstallProject member of
        /// RobotTelemetryOperationType.
        /// </summary>
        public InstallPackageTelemetryOperation()
            : base(RobotTelemetryOperationType.InstallProject.ToString())
        {

        }

        /// <summary>
        /// Left null unless a caller sets it.
        /// </summary>
        [Attr.TelemetryProperty]
        public List<string> Dependencies { get; set; }
    }
}
