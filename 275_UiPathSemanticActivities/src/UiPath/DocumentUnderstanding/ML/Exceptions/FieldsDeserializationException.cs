/*
 * An exception that carries the id and type of a field that failed to deserialize, alongside the
 * message and inner exception. The serialization constructor and GetObjectData use the same keys,
 * nameof(FieldId) and nameof(FieldType), so what one writes the other reads back. GetObjectData
 * adds both values before calling the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace UiPath.DocumentUnderstanding.ML.Exceptions
{
    [Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class FieldsDeserializationException : Exception
    {
        public string FieldId { get; set; }
        public string FieldType { get; set; }

        public FieldsDeserializationException() { }

        public FieldsDeserializationException(string message) : base(message) { }

        public FieldsDeserializationException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Reads the two values that GetObjectData stored; if a key is missing, GetString throws
        /// SerializationException.
        /// </summary>
        protected FieldsDeserializationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
            FieldId = info.GetString(nameof(FieldId));
            FieldType = info.GetString(nameof(FieldType));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            info.AddValue(nameof(FieldId), FieldId);
            info.AddValue(nameof(FieldType), FieldType);
            base.GetObjectData(info, context);
        }
    }
}
