/*
 * Immutable pair naming a dependant property and the property it relates to, both set only through
 * the constructor.
 */
namespace UiPath.Shared.Activities.Bindings
{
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
