/*
 * Immutable description of an enum as a name and key-value pairs. Properties is never null,
 * because a null init stores an empty array.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    [Obsolete]
    public record EnumType
    {
        private readonly IReadOnlyList<(string Key, long Value)> _properties = Array.Empty<(string Key, long Value)>();

        public string Name { get; init; }

        public IReadOnlyList<(string Key, long Value)> Properties
        {
            get => _properties;
            init => _properties = value ?? Array.Empty<(string Key, long Value)>();
        }
    }
}
