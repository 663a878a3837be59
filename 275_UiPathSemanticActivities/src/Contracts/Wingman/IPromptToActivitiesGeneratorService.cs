using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Contracts.Wingman;

/// <summary>
/// Defines operations for generating activities from natural language prompts.
/// </summary>
internal interface IPromptToActivitiesGeneratorService
{
   /// <summary>
   /// Generates activities from a natural language prompt.
   /// </summary>
   /// <param name="request">The request containing the prompt and activity descriptors.</param>
   /// <returns>The generated activities.</returns>
   Task<PromptToActivitiesResult> Generate(PromptToActivitiesRequest request, CancellationToken token);
}
