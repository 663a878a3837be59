// Stand-in for the SAP RFC client library's mapping attributes: a property's remote field name and description,
// and the mark of a property that no remote field fills.
using System;

namespace SapCo2.Abstraction.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RfcEntityPropertyAttribute : Attribute
    {
        public RfcEntityPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RfcEntityIgnorePropertyAttribute : Attribute
    {
    }
}
