using System;

namespace UiPath.Orchestrator.Application.Reports
{
    /// <summary>
    /// Marks a property as a column of a report: Index orders the columns, Name is the header's
    /// text, read from the static property of that name on ResourceType when one is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReportableAttribute : Attribute
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public Type ResourceType { get; set; }

        public string GetHeader()
        {
            var value = ResourceType?.GetProperty(Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.GetValue(null) as string;
            return string.IsNullOrEmpty(value) ? Name : value;
        }
    }
}
