/*
 * Yields design metadata for ExtractUnstructuredData, tying it to its factory, designer, category,
 * color and timeout editor.
 */
using System.Collections.Generic;
using UiPath.UIAutomationNext.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Models;
using UiPath.UIAutomationNext.Activities.Design.Designers;
using UiPath.UIAutomationNext.Activities.Design.PropertyEditors;

namespace UiPath.Semantic.Activities.Design.Configuration
{
    internal static class ActivityRegistry
    {
        public static IEnumerable<IActivityMetadata> GetActivities(StudioProfile profile, bool useStudioXCategories, bool isPortableProject)
        {
            string color = "#FF5E24";
            // A missing resource string falls back to an empty category rather than null.
            string category = UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.CategorySemantic ?? "";

            // The iterator is lazy, so this entry is built only when a caller enumerates; the
            // Timeout property gets TimeoutInputsEditor under the StudioX profile.
            yield return new ActivityMetadata<ExtractUnstructuredData>()
                .WithFactory<ExtractUnstructuredDataFactory>().WithDesigner<Designers.ExtractUnstructuredDataDesigner>()
                .WithCategory(category).WithColor(color)
                .WithEditor<TimeoutInputsEditor>("Timeout", StudioProfile.StudioX);
        }
    }
}
