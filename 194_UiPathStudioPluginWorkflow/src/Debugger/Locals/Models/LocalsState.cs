/*
 * Keeps the track record of the activity being reported now and of the last different one.
 * SetCurrentRecord always replaces the current record, but it moves that record into the previous
 * slot only when the new record is null or differs in activity id or workflow file path. Repeated
 * records for one activity therefore keep the older previous record.
 */
using UiPath.Models;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models
{
    internal class LocalsState
    {
        public ITrackRecord CurrentActivityRecord { get; private set; }

        public ITrackRecord PreviousActivityRecord { get; private set; }

        /// <summary>
        /// Used to determine whether is the first activity in the debug session
        /// </summary>
        public bool IsFirstRecord => PreviousActivityRecord == null;

        public void SetCurrentRecord(ITrackRecord record)
        {
            if (IsNewActivity(record))
            {
                PreviousActivityRecord = CurrentActivityRecord;
            }

            CurrentActivityRecord = record;
        }

        private bool IsNewActivity(ITrackRecord record)
        {
            if (record == null || record.ActivityId != CurrentActivityRecord?.ActivityId)
            {
                return true;
            }

            return !record.WorkflowFilePath.IsPathEqual(CurrentActivityRecord?.WorkflowFilePath);
        }
    }
}
