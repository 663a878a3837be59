/*
 * Holds a read-only list of mapper options, one per path, each giving a display name, visibility,
 * required flag and default value. All of these are set only at initialization, and the list
 * starts empty rather than null.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces
{
    public class DataMapperConfiguration
    {
        public IReadOnlyList<DataMapperPropertyOption> DataMapperPropertyOptions { get; init; } = new List<DataMapperPropertyOption>();
    }
    public class DataMapperPropertyOption
    {
        public string Path { get; init; }
        public string DisplayName { get; init; }
        public bool IsVisible { get; init; }
        public bool IsRequired { get; init; }
        public object DefaultValue { get; init; }
    }
}
