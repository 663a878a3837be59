/*
 * Flattens Windows Workflow tracking records into a plain object of strings and ids. Each typed
 * constructor first calls InitFromRecord, which copies the common fields and creates an empty
 * Locals dictionary. It then fills in the activity's id, instance id, type name and name, and sets
 * a state. The parameterless constructor leaves Locals null, so the caller must set it before
 * AddLocals is given any entries.
 */
using System;
using System.Activities.Tracking;
using System.Collections.Generic;

namespace UiPath.Models
{
    public class TrackRecord
    {
        public string RecordType { get; set; }
        public DateTime EventTime { get; set; }
        public long RecordNumber { get; set; }
        public string Level { get; set; }
        public Guid InstanceId { get; set; }

        public string ActivityId { get; set; }
        public string ActivityInstanceId { get; set; }

        public string ActivityTypeName { get; set; }

        public string ActivityName { get; set; }
        public string State { get; set; }
        public Dictionary<string, object> Locals { get; set; }
        public string WorkflowFilePath { get; set; }
        public Guid TrackingInstaceId { get; set; }

        public TrackRecord()
        {
        }

        public TrackRecord(TrackingRecord record, string sourceFilePath)
        {
            InitFromRecord(record, sourceFilePath);
        }

        public TrackRecord(ActivityStateRecord record, string sourceFilePath)
        {
            InitFromRecord(record, sourceFilePath);
            SetActivityData(record.Activity);
            State = record.State;
        }

        public TrackRecord(FaultPropagationRecord record, string sourceFilePath)
        {
            InitFromRecord(record, sourceFilePath);
            SetActivityData(record.FaultSource);
            // The state is fixed to "Faulted", and the activity fields describe the fault source.
            State = "Faulted";
        }

        public TrackRecord(CustomTrackingRecord record, string sourceFilePath)
        {
            InitFromRecord(record, sourceFilePath);
            // A default EventTime, which is DateTime.MinValue, is replaced by the current local
            // time.
            EventTime = record.EventTime != default(DateTime) ? record.EventTime : DateTime.Now;
            SetActivityData(record.Activity);
        }

        public void AddLocals(IDictionary<string, object> locals)
        {
            if (locals == null || locals.Count == 0) return;

            foreach (var item in locals)
            {
                if (item.Value != null)
                {
                    // Values are stored as their ToString() text, so an int 5 becomes "5", and a
                    // repeated key overwrites the earlier entry.
                    Locals[item.Key] = item.Value.ToString();
                }
                else
                {
                    Locals[item.Key] = null;
                }
            }
        }

        private void InitFromRecord(TrackingRecord record, string sourceFilePath)
        {
            // This stores the runtime type, for example ActivityStateRecord, not the
            // TrackingRecord base type.
            RecordType = record.GetType().AssemblyQualifiedName;
            EventTime = record.EventTime;
            RecordNumber = record.RecordNumber;
            // Level is a TraceLevel stored by name, for example "Info".
            Level = record.Level.ToString();
            InstanceId = record.InstanceId;
            Locals = new Dictionary<string, object>();
            WorkflowFilePath = sourceFilePath;
        }

        private void SetActivityData(ActivityInfo actInfo)
        {
            // When the activity info is null, the four activity fields stay null.
            if (actInfo == null) return;

            ActivityId = actInfo.Id;
            ActivityInstanceId = actInfo.InstanceId;
            ActivityTypeName = actInfo.TypeName;
            ActivityName = actInfo.Name;
        }
    }
}
