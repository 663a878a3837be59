/*
 * Names the five columns a process counts table can be sorted by and converts them to and from
 * their wire strings. Each EnumMember value equals the member name, and the two switch statements
 * repeat those strings. The attribute, ToSerializedValue and ParseProcessCountsTableSortableColumn
 * must stay in step for a column to round-trip. Both directions return null instead of throwing
 * when no match exists.
 */
namespace UiPath.Web.Client20_10.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Microsoft.Rest;

    /// <summary>
    /// Defines values for ProcessCountsTableSortableColumn.
    /// </summary>
    public enum ProcessCountsTableSortableColumn
    {
        /// <summary>
        /// The implicit values run from ProcessId = 0 to CountExecuting = 4 in declaration order.
        /// </summary>
        [EnumMember(Value = "ProcessId")]
        ProcessId,
        [EnumMember(Value = "PackageName")]
        PackageName,
        [EnumMember(Value = "ProcessName")]
        ProcessName,
        [EnumMember(Value = "EnvironmentName")]
        EnvironmentName,
        [EnumMember(Value = "CountExecuting")]
        CountExecuting
    }

    internal static class ProcessCountsTableSortableColumnEnumExtension
    {
        internal static string ToSerializedValue(this ProcessCountsTableSortableColumn? value)
        {
            // Null in gives null out; any other value is unwrapped and passed to the non-nullable
            // overload below.
            return value == null ? null : ((ProcessCountsTableSortableColumn)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessCountsTableSortableColumn value)
        {
            switch( value )
            {
                case ProcessCountsTableSortableColumn.ProcessId:
                    return "ProcessId";
                case ProcessCountsTableSortableColumn.PackageName:
                    return "PackageName";
                case ProcessCountsTableSortableColumn.ProcessName:
                    return "ProcessName";
                case ProcessCountsTableSortableColumn.EnvironmentName:
                    return "EnvironmentName";
                case ProcessCountsTableSortableColumn.CountExecuting:
                    return "CountExecuting";
            }
            // Only an out-of-range integer cast to the enum, such as 7, falls through to this
            // null.
            return null;
        }

        internal static ProcessCountsTableSortableColumn? ParseProcessCountsTableSortableColumn(this string value)
        {
            switch( value )
            {
                case "ProcessId":
                    return ProcessCountsTableSortableColumn.ProcessId;
                case "PackageName":
                    return ProcessCountsTableSortableColumn.PackageName;
                case "ProcessName":
                    return ProcessCountsTableSortableColumn.ProcessName;
                case "EnvironmentName":
                    return ProcessCountsTableSortableColumn.EnvironmentName;
                case "CountExecuting":
                    return ProcessCountsTableSortableColumn.CountExecuting;
            }
            // Unknown, differently cased or null input returns null, so callers must handle a
            // missing column.
            return null;
        }
    }
}
