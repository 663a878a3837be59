/*
 * Holds a pair of names linking a dependent property to the property it relies on. Both are set
 * once in the constructor.
 */
using System.Activities;
using System.Activities.Presentation.Services;
using UiPath.Shared.Activities.ConnectionService;
using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.Shared.Activities.Bindings
{
    /// <summary>
    /// Immutable: both names are read-only after construction.
    /// </summary>
    public class DependantBindingPropertiesModel
    {
        public DependantBindingPropertiesModel(string dependantProperty, string property)
        {
            DependantProperty = dependantProperty;
            Property = property;
        }

        public string DependantProperty { get; }
        public string Property { get; }
    }
}
