/*
 * Decides for each tracking record whether to pause, based on a condition type fixed at
 * construction and an optional source record. Unknown types never pause.
 */
using UiPath.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models
{
    internal class PauseCondition
    {
        #region Fields

        private readonly PauseConditionType _type;
        private readonly ITrackRecord _sourceRecord;

        /// <summary>
        /// Both flags persist across calls and never reset, so the ignore-children result depends
        /// on the order in which records arrive.
        /// </summary>
        private bool _sourceActivityHasEnded;
        private bool _encounteredDifferentActivity;

        #endregion

        internal PauseCondition(PauseConditionType type, ITrackRecord sourceRecord = null)
        {
            _type = type;
            _sourceRecord = sourceRecord;
        }

        internal bool HasNone => _type == PauseConditionType.OnNone;

        internal bool ShouldPause(TrackRecord record)
        {
            switch (_type)
            {
                case PauseConditionType.OnAny:
                    return true;
                case PauseConditionType.OnNone:
                    return false;
                case PauseConditionType.OnActivityChanged:
                    return !_sourceRecord.HasSameActivity(record);
                // Pauses once both flags are set, in either order. Example with source activity A
                // in file X: a child record from file Y is ignored; a record of A sets the ended
                // flag; then a record of B in any file sets the other flag and pauses.
                case PauseConditionType.OnActivityChangedIgnoreChildren:
                    if (_sourceRecord.HasSameActivity(record))
                    {
                        _sourceActivityHasEnded = true;
                    }
                    else if (_sourceRecord.WorkflowFilePath == record.WorkflowFilePath || _sourceActivityHasEnded)
                    {
                        _encounteredDifferentActivity = true;
                    }

                    return _encounteredDifferentActivity && _sourceActivityHasEnded;

            }

            return false;
        }
    }
}
