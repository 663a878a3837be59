/*
 * Extends the handshake contract with analyze, pack and publish calls, each taking arguments and a
 * cancellation token and returning a result record.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.ProjectPackager.IpcContracts.Publish;

namespace UiPath.ProjectPackager.IpcContracts;

public interface IPackagerIpcService : IHandshakeIpc
{
    Task<AnalyzeProjectIpcResult> AnalyzeProject(AnalyzeProjectIpcArgs args, CancellationToken ct = default);
    Task<PackProjectIpcResult> PackProject(PackProjectIpcArgs args, CancellationToken ct = default);
    Task<PublishIpcResult> PublishProject(PublishProjectIpcArgs args, CancellationToken ct = default);
    /// <summary>
    /// Takes no cancellation token, unlike the calls above.
    /// </summary>
    Task Shutdown();
}
