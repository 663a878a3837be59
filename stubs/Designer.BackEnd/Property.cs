// Stand-in for the designer back end's property grid entry, and its contract of an activity
// factory: the properties that the designer asks for before the factory builds the activity.
using System;
using System.Activities;
using System.Collections.Generic;

namespace Designer.BackEnd
{
    public enum PropertyType { Property, InArgument, OutArgument, InOutArgument }

    public class Property
    {
        public Property() { }

        public Property(string name, string description, PropertyType type)
        {
            Name = name;
            Description = description;
            Type = type;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public PropertyType Type { get; set; }
        public bool IsExpression { get; set; }
    }

    /// <summary>A property that the designer asks the user for, and which value types it takes.</summary>
    public class RequiredProperty
    {
        public RequiredProperty(Property property) => Property = property;

        public Property Property { get; }
        public Func<Type, bool> IsTypeCompatible { get; set; }
    }

    /// <summary>The values given for the required properties, each with its type, in their order.</summary>
    public class CreateActivityContext
    {
        public CreateActivityContext(IReadOnlyList<(string Value, Type Type)> requiredValues) => RequiredValues = requiredValues;

        public IReadOnlyList<(string Value, Type Type)> RequiredValues { get; }
    }

    public interface IActivityFactory
    {
        IReadOnlyCollection<RequiredProperty> GetRequiredProperties();

        Activity Create(CreateActivityContext context);
    }
}
