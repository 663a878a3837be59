/*
 * Picks a radio button in a group by semantically matching the source value against the labels of
 * the group's buttons, then clicks the chosen button with the context's input method.
 * GetMatchingRadioElement builds the list of candidate labels, asks the text-matching service for
 * the best one and maps that label back to its item. If the source value is blank or nothing
 * matches, nothing is clicked and false is returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("SelectRadioButtonStrategy.V1")]
    internal class SelectRadioButtonStrategy : IStrategy
    {
        private readonly IExecutionActionService _executionActionService;
        private readonly ITextItemMatchingService _textMatchingService;

        public SelectRadioButtonStrategy(
            IExecutionActionService executionActionService,
            ITextItemMatchingService textMatchingService)
        {
            _executionActionService = executionActionService;
            _textMatchingService = textMatchingService;
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            var radioElement = await GetMatchingRadioElement(context, token);

            if (radioElement is null)
            {
                return false;
            }

            await _executionActionService.ClickAsync(radioElement.RadioNode, context.InputMethod, token);

            return true;
        }

        private async Task<IRadioItemInfo?> GetMatchingRadioElement(IExecutionContext context, CancellationToken token)
        {
            var targetElement = context.Matching.TargetElement;
            // Null, empty and whitespace-only values, such as "  ", all return null before any
            // matching request is made.
            if (string.IsNullOrWhiteSpace(context.Matching.SourceElement.Value?.Trim()))
            {
                return null;
            }

            // The cast requires the raw element to be an IRawUiNodeElement; any other type throws
            // InvalidCastException.
            var radioGroupElement = (IRawUiNodeElement)targetElement.RawElement;

            var candidates = radioGroupElement.RadioButtonsInfo.Items.Select(i => i.LabelText).ToArray();
            var bestMatch = await _textMatchingService.GetSemanticMatchAsync(context.CreateValueMatchingRequest(candidates), token);

            // The match maps back to the first item whose label is exactly equal, so duplicate
            // labels resolve to the earliest one. For example, labels ["Yes","No","Yes"] with the
            // match "Yes" give item 0.
            return bestMatch is null ? null : radioGroupElement.RadioButtonsInfo.Items.FirstOrDefault(i => i.LabelText == bestMatch)!;
        }
    }
}
