/*
 * Holds a validation action with the same shape as the classification data apart from its Type.
 * Json.NET serializes its public properties, and the ISerializable members wrap that JSON in a
 * single ItemData string via ItemDataSerializationHelper. The deserializing constructor parses
 * that string into a temporary instance and copies the values across.
 */
using System;
using System.Runtime.Serialization;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.IntelligentOCR.Activities.Actions.Utils;

namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    /// <summary>
    /// Data for document validation action.
    /// </summary>
    [Serializable()]
    public class DocumentValidationActionData : DocumentActionData, ISerializable, ICloneable
    {
        /// <summary>
        /// See <see cref="DocumentActionData.Type">DocumentActionData.Type</see>
        /// </summary>
        public override DocumentActionType Type
        {
            // Type is marked JsonIgnore on the base class, so the action type comes from this
            // override and is not stored.
            get { return DocumentActionType.Validation; }
        }

        /// <summary>
        /// See <see cref="DocumentActionData.DocumentActionData">DocumentActionData.DocumentActionData</see>
        /// </summary>
        public DocumentValidationActionData()
        {
        }

        /// <summary>
        /// See <see cref="ISerializable">ISerializable</see>
        /// </summary>
        /// <param name="info">Serializable info</param>
        /// <param name="context">Serialization context</param>
        protected DocumentValidationActionData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // The helper returns null when info has no non-blank ItemData entry, so that entry
            // must be present.
            var deserialized = ItemDataSerializationHelper.Deserialize<DocumentValidationActionData>(info);

            // copy the deserialized properties to this
            Id = deserialized.Id;
            Action = deserialized.Action;
            Data = deserialized.Data;
            Status = deserialized.Status;
            Title = deserialized.Title;
            TaskCatalogName = deserialized.TaskCatalogName;
            Priority = deserialized.Priority;
            FolderPath = deserialized.FolderPath;
        }

        /// <summary>
        /// Get object data to be serialized
        /// </summary>
        /// <param name="info">Serializable info</param>
        /// <param name="context">Serialization context</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Type and TaskUrl are JsonIgnore and so are absent from the stored JSON, which means
            // TaskUrl does not survive a round trip.
            ItemDataSerializationHelper.Serialize(this, info);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Null-checks info, then defers to the virtual method so that overrides apply.
            GetObjectData(info, context);
        }

        /// <summary>
        /// Maps TaskDataDto to DocumentValidationActionData
        /// </summary>
        /// <param name="taskDto">Task data dto</param>
        /// <param name="folderPath">Folder path</param>
        public static DocumentValidationActionData FromDto(TaskDataDto taskDto, string folderPath)
        {
            if (taskDto == null)
                return null;

            // Maps only Id, Status, Data and Action from the task, plus the given folder path. A
            // null status stays null rather than being cast.
            return new DocumentValidationActionData
            {
                Id = taskDto.Id,
                Status = taskDto.Status == null ? default(DocumentActionStatus?) : (DocumentActionStatus)taskDto.Status,
                Data = taskDto.Data,
                Action = taskDto.Action,
                FolderPath = folderPath
            };
        }

        /// <summary>
        /// See <see cref="ICloneable">ICloneable</see>
        /// </summary>
        public object Clone()
        {
            // Copies property by property. Data is a reference and is shared with the original,
            // while TaskUrl keeps its default.
            return new DocumentValidationActionData
            {
                Id = this.Id,
                Data = this.Data,
                Priority = this.Priority,
                TaskCatalogName = this.TaskCatalogName,
                Title = this.Title,
                Status = this.Status,
                Action = this.Action,
                FolderPath = this.FolderPath,
            };
        }
    }
}
