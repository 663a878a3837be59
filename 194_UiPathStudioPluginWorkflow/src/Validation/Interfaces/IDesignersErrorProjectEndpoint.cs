/*
 * Internal endpoint contract that extends IIpcHandshake and asynchronously returns ErrorSource
 * entries for one file path.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.Validation.Interfaces;
internal interface IDesignersErrorProjectEndpoint : IIpcHandshake
{
    Task<IEnumerable<ErrorSource>> GetErrors(string filePath);
}
