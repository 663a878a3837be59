/*
 * Converts SnapshotState values to and from their exact text form through two case-sensitive
 * switches that list the same six names and must be changed together. The nullable serializer lets
 * null through and passes every other value to the non-nullable one. No path here throws: anything
 * unmatched comes back as null.
 */
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class SnapshotStateEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this SnapshotState? value)
        {
            // A null input returns null without reaching the switch; the cast unwraps the value so
            // the call binds to the non-nullable overload instead of recursing into this one.
            return value == null ? null : ((SnapshotState) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this SnapshotState value)
        {
            switch(value)
            {
                case SnapshotState.Capturing:
                    return "Capturing";
                case SnapshotState.Failed:
                    return "Failed";
                case SnapshotState.Ready:
                    return "Ready";
                case SnapshotState.Deleted:
                    return "Deleted";
                case SnapshotState.HardDeleted:
                    return "HardDeleted";
                case SnapshotState.Moving:
                    return "Moving";
            }
            // Reached only by an undefined value cast from an integer, which becomes null rather
            // than an exception.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static SnapshotState? ParseSnapshotState(this string value)
        {
            switch(value)
            {
                // Matching is exact: "ready" or a null string falls to default and yields null.
                case "Capturing":
                    return SnapshotState.Capturing;
                case "Failed":
                    return SnapshotState.Failed;
                case "Ready":
                    return SnapshotState.Ready;
                case "Deleted":
                    return SnapshotState.Deleted;
                case "HardDeleted":
                    return SnapshotState.HardDeleted;
                case "Moving":
                    return SnapshotState.Moving;
                default:
                    return null;
            }
        }
    }
}
