/*
 * Widget for picking a solution resource. The constructor sets Type to
 * ViewModelWidgetType.SolutionResource, and the settings below stay null until a caller sets them.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Activities.ViewModels.Widgets;

namespace System.Activities.ViewModels.Widgets
{
    [ExcludeFromCodeCoverage]
    public class SolutionResourcesWidget : DefaultWidget
    {
        public SolutionResourcesWidget()
        {
            // Set here so every instance carries the SolutionResource type string without the
            // caller setting it.
            Type = ViewModelWidgetType.SolutionResource;
        }

        public string ResourceType { get; set; }
        public IEnumerable<string> ResourceSubTypes { get; set; }
        public List<string> ExpectedProperties { get; set; }
        public bool? CreateDisabled { get; set; }
        public Dictionary<string, string> Context { get; set; }
    }
}
