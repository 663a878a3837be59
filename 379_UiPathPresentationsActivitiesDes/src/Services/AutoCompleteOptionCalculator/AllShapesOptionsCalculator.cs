/*
 * Supplies per-slide autocomplete options for properties that accept pictures, shapes or OLE
 * objects, matching the shapes-and-tables calculator but leaving tables out.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class AllShapesOptionsCalculator : BasePerSlideOptionsCalculator
    {
        public AllShapesOptionsCalculator(IDesignTimePresentationFile presentation, System.Activities.Presentation.Model.ModelProperty property) : base(presentation, property)
        {
        }

        protected override IEnumerable<PresentationNamedItem> GetCorrespondingNamedItems(IDesignTimePresentationFile presentation)
        {
            // Union yields pictures first, then shapes, then OLE objects, skipping any item equal
            // to one already yielded.
            return presentation.NamedItems
                .GetPicturesNamedItems()
                .Union(presentation.NamedItems.GetShapesNamedItems())
                .Union(presentation.NamedItems.GetOleObjectsNamedItems());
        }
    }
}
