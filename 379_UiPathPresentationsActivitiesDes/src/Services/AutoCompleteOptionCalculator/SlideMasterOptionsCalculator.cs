/*
 * Lists every slide master in the presentation as a flat autocomplete option of type string.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class SlideMasterOptionsCalculator : IOptionsCalculator
    {
        private readonly IDesignTimePresentationFile _presentation;
        private readonly BaseExpressionBuilder _expressionBuilder;

        public SlideMasterOptionsCalculator(IDesignTimePresentationFile presentation)
        {
            _presentation = presentation;
            _expressionBuilder = BaseExpressionBuilder.Create(DesignTimeHelpers.ExpressionLanguage);
        }

        public IEnumerable<AutoCompleteOption> GetOptions()
        {
            // Each expression comes from ItemNameToValidSubExpression for the configured
            // expression language, so the inserted text is in that language's form rather than the
            // raw name; the Select is lazy and rebuilds options on each enumeration.
            return _presentation.NamedItems.GetSlideMastersNamedItems().Select(x => new AutoCompleteOption
            {
                Label = x.GetLabelWithNameAndType(),
                ExpressionType = typeof(string),
                Expression = _expressionBuilder.ItemNameToValidSubExpression(x.Name),
                IconBrushUri = PresentationsIconsMapper.GetIconFor(x)
            });
        }
    }
}
