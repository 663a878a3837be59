/*
 * Creates an Orchestrator system buckets service asynchronously, so callers must await the task
 * before using the service.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Orchestrator;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IOrchestratorSystemBucketsServiceFactory
    {
        Task<IOrchestratorSystemBucketsService> CreateAsync();
    }
}
