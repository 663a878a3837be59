/*
 * Contract for clicking a DOM element or setting its value, the element picked by its integer id;
 * both calls take a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Contracts.Models;

namespace UiPath.Semantic.Activities.Contracts.Services;

public interface IExecutionService
{
    public Task ClickAsync(DOM dom, int elementId, CancellationToken token);

    public Task SetValueAsync(DOM dom, int elementId, string value, CancellationToken token);
}
