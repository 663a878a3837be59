/*
 * Supplies per-slide autocomplete options for properties that accept media, drawing only from
 * pictures and shapes, with grouping and ordering inherited from BasePerSlideOptionsCalculator.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class MediaOptionsCalculator : BasePerSlideOptionsCalculator
    {
        public MediaOptionsCalculator(IDesignTimePresentationFile presentation, System.Activities.Presentation.Model.ModelProperty property) : base(presentation, property)
        {
        }

        protected override IEnumerable<PresentationNamedItem> GetCorrespondingNamedItems(IDesignTimePresentationFile presentation)
        {
            // Union yields pictures first and lists each equal item once.
            return presentation.NamedItems
                .GetPicturesNamedItems()
                .Union(presentation.NamedItems.GetShapesNamedItems());
        }
    }
}
