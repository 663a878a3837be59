/*
 * Lists every slide in the presentation as a flat autocomplete option whose value is the slide's
 * index.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class SlideOptionsCalculator : IOptionsCalculator
    {
        private readonly IDesignTimePresentationFile _presentation;

        public SlideOptionsCalculator(IDesignTimePresentationFile presentation)
        {
            _presentation = presentation;
        }

        public IEnumerable<AutoCompleteOption> GetOptions()
        {
            // The index text is used directly as an int expression, so no expression builder is
            // needed; index 3 inserts 3.
            return _presentation.NamedItems.GetSlideNamedItems().Select(x => new AutoCompleteOption
            {
                Label = x.GetLabelWithNameAndType(), ExpressionType = typeof(int), Expression = x.SlideIndex.ToString(),IconBrushUri = PresentationsIconsMapper.GetIconFor(x)
            });
        }
    }
}
