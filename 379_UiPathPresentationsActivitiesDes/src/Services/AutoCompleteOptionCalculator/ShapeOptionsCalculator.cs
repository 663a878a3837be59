/*
 * Supplies per-slide autocomplete options for properties that accept text-supporting shapes,
 * drawing only from shape named items and inheriting current-slide-first grouping from
 * BasePerSlideOptionsCalculator.
 */
using System.Collections.Generic;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class ShapeOptionsCalculator : BasePerSlideOptionsCalculator
    {
        public ShapeOptionsCalculator(IDesignTimePresentationFile presentation, System.Activities.Presentation.Model.ModelProperty property) : base(presentation, property)
        {
        }

        protected override IEnumerable<PresentationNamedItem> GetCorrespondingNamedItems(IDesignTimePresentationFile presentation)
        {
            return presentation.NamedItems.GetShapesNamedItems();
        }
    }
}
