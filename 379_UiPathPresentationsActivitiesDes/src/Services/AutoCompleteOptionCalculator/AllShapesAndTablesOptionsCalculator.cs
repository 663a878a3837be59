/*
 * Supplies per-slide autocomplete options for properties that accept pictures, shapes, OLE objects
 * or tables, reusing the grouping and ordering of BasePerSlideOptionsCalculator.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class AllShapesAndTablesOptionsCalculator : BasePerSlideOptionsCalculator
    {
        public AllShapesAndTablesOptionsCalculator(IDesignTimePresentationFile presentation, System.Activities.Presentation.Model.ModelProperty property) : base(presentation, property)
        {
        }

        protected override IEnumerable<PresentationNamedItem> GetCorrespondingNamedItems(IDesignTimePresentationFile presentation)
        {
            // Union chains the four lists and drops any item equal to one already yielded, so an
            // item returned by more than one getter is listed once.
            return presentation.NamedItems
                .GetPicturesNamedItems()
                .Union(presentation.NamedItems.GetShapesNamedItems())
                .Union(presentation.NamedItems.GetOleObjectsNamedItems())
                .Union(presentation.NamedItems.GetTableNamedItems());
        }
    }
}
