/*
 * Fetches server messages as an array asynchronously; the passed CancellationToken can cancel the
 * fetch.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface INewsfeedService
    {
        Task<ServerMessage[]> GetMessagesAsync(CancellationToken token);
    }
}
