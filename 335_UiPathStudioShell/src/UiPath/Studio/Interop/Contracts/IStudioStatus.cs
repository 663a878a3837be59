/*
 * Declares the status fields a Studio process publishes, all as strings, plus enums naming
 * execution states and backend types.
 */
using System;

namespace UiPath.Studio.Interop.Contracts
{
    public interface IStudioStatus
    {
        string ProjectDirectory { get; }
        string IpcEndpointName { get; }
        string ExecutionStatus { get; }
        string BinDirectory { get; }
        string BackendType { get; }
        string ActiveToolName { get; }
        string Version { get; }
    }

    public enum ExecutionStatus
    {
        Available,
        NotAvailable,
        ToolExecution
    }

    public enum BackendType
    {
        Studio,
        Helm
    }

}
