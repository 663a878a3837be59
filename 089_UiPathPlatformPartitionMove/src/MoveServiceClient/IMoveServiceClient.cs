/*
 * Contract for posting an optional payload to a callback URL supplied by the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.Partition.Move.MoveServiceClient;

public interface IMoveServiceClient
{
    Task CallBackAsync(Uri inputCallBackUrl, object content = null, CancellationToken cancellationToken = default);
}
