/*
 * The key is the record's instance id as a string. Two records share an activity when activity id,
 * activity instance id, workflow file path and instance id all match. Because access is
 * null-conditional, two null records also match.
 */
using UiPath.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models
{
    internal static class TrackRecordExtensions
    {
        public static string GetKey(this ITrackRecord record)
        {
            return record.InstanceId.ToString();
        }

        public static bool HasSameActivity(this ITrackRecord record1, ITrackRecord record2)
        {
            return record2?.ActivityId == record1?.ActivityId &&
                   record2?.ActivityInstanceId == record1?.ActivityInstanceId &&
                   record2?.WorkflowFilePath == record1?.WorkflowFilePath &&
                   record2?.InstanceId == record1?.InstanceId;
        }
    }
}
