using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Interfaces;

/// <summary>
/// Reports a job's state to the pipeline that started it (registered by the automation ops module
/// when pipelines are enabled).
/// </summary>
public interface IPipelinesClient
{
    Task SendJobStatusAsync(string accountId, Guid jobKey, JobState jobState, CancellationToken ctx = default);
}
