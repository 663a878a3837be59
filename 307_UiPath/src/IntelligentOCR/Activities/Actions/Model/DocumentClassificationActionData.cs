/*
 * Holds a classification action and serializes it in two ways: Json.NET writes its public
 * properties directly, and ISerializable stores that same JSON as one string entry through
 * ItemDataSerializationHelper. The deserializing constructor rebuilds a temporary instance from
 * that entry and copies its properties onto itself. FromDto builds an instance from a persistence
 * task, and Clone makes a shallow copy.
 */
using System;
using System.Runtime.Serialization;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.IntelligentOCR.Activities.Actions.Utils;

namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    /// <summary>
    /// Data for document classification action
    /// </summary>
    [Serializable()]
    public class DocumentClassificationActionData : DocumentActionData, ISerializable, ICloneable
    {
        /// <summary>
        /// See <see cref="DocumentActionData.Type">DocumentActionData.Type</see>
        /// </summary>
        public override DocumentActionType Type
        {
            get { return DocumentActionType.Classification; }
        }

        /// <summary>
        /// See <see cref="DocumentActionData.DocumentActionData">DocumentActionData.DocumentActionData</see>
        /// </summary>
        public DocumentClassificationActionData()
        {
        }

        /// <summary>
        /// See <see cref="ISerializable">ISerializable</see>
        /// </summary>
        /// <param name="info">Serializable info</param>
        /// <param name="context">Serialization context</param>
        protected DocumentClassificationActionData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Expects the ItemData string written by GetObjectData. The helper fills the object
            // through its setters and parameterless constructor, so this constructor is not
            // re-entered.
            var deserialized = ItemDataSerializationHelper.Deserialize<DocumentClassificationActionData>(info);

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
            // Stores every public property except the JsonIgnore ones, Type and TaskUrl, as
            // compact JSON under ItemData.
            ItemDataSerializationHelper.Serialize(this, info);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // The explicit interface method only adds the null check, so a subclass that overrides
            // the virtual GetObjectData decides what ISerializable writes.
            GetObjectData(info, context);
        }

        /// <summary>
        /// Maps TaskDataDto to DocumentClassificationActionData
        /// </summary>
        /// <param name="taskDto">Task data dto</param>
        /// <param name="folderPath">Folder path</param>
        public static DocumentClassificationActionData FromDto(TaskDataDto taskDto, string folderPath)
        {
            // A null task gives null, not an empty action.
            if (taskDto == null)
                return null;

            // Only Id, Status, Data and Action come from the task, and FolderPath comes from the
            // argument. Title, Priority and TaskCatalogName stay null, and a null task status
            // stays null instead of being cast.
            return new DocumentClassificationActionData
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
            // Assigns the same eight properties the deserializing constructor copies, so Data
            // refers to the same object in both instances.
            return new DocumentClassificationActionData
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
