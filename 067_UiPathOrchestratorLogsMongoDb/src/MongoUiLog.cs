/*
 * Maps one stored robot log document to a class for the MongoDB driver. Several element names
 * differ from the property names, and extra document fields are ignored on read.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    [BsonIgnoreExtraElements]
    public class MongoUiLog
    {
        /// <summary>
        /// Read and written as UTC, which matches the UTC DateTime that date filters are converted
        /// to.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonElement("Date")]
        public DateTime TimeStamp { get; set; }

        [BsonElement("levelOrdinal")]
        public int? LevelOrdinal { get; set; }

        /// <summary>
        /// Stored as the level name string; numeric sorting and filtering use levelOrdinal instead.
        /// </summary>
        [BsonElement("Level")]
        [BsonRepresentation(BsonType.String)]
        public LogLevel Level { get; set; }

        [BsonElement("Message")]
        public string Message { get; set; }

        [BsonElement("windowsIdentity")]
        public string WindowsIdentity { get; set; }

        [BsonElement("processName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// The job Guid and the machine id are both stored as strings in the document.
        /// </summary>
        [BsonElement("jobId")]
        [BsonRepresentation(BsonType.String)]
        public Guid? JobKey { get; set; }

        [BsonElement("robotName")]
        public string RobotName { get; set; }

        [BsonElement("machineId")]
        [BsonRepresentation(BsonType.String)]
        public long? MachineId { get; set; }

        [BsonId]
        [BsonElement("_id")]
        public ObjectId BsonId { get; set; }

        [BsonElement("rawMessage")]
        public string RawMessage { get; set; }

        [BsonElement("indexName")]
        public string TenantName { get; set; }

        [BsonElement("machineName")]
        public string MachineName { get; set; }
    }
}
