/*
 * Gives each OperationStatus value the description and business error code declared by an
 * OperationStatusDescriptionAttribute on its enum field. Reflection reads the attributes once,
 * when Get is first called, and builds a dictionary through Lazy. Later calls only look up that
 * dictionary. The default Lazy mode runs the build once even under concurrent first calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Licensing.Library.Core.OperationStatus
{
    public class OperationStatusDescription
    {
        public OperationStatus OperationStatus { get; }
        public string Description { get; }
        public string BusinessErrorCode { get; }

        /// <summary>
        /// When the field has no attribute, every property keeps its default: OperationStatus is
        /// the zero value, and Description and BusinessErrorCode are null.
        /// </summary>
        private OperationStatusDescription(OperationStatus operationStatus)
        {
            var attribute = GetAttribute(operationStatus);
            if (attribute != null)
            {
                OperationStatus = operationStatus;
                Description = attribute.Description;
                BusinessErrorCode = attribute.BusinessErrorCode;
            }
        }

        private static readonly Lazy<Dictionary<OperationStatus, OperationStatusDescription>> Descriptions =
            new(GetDescriptions);

        private static readonly Type OperationStatusType = typeof(OperationStatus);

        private static Dictionary<OperationStatus, OperationStatusDescription> GetDescriptions()
        {
            var operationStatusDescriptions = new Dictionary<OperationStatus, OperationStatusDescription>();
            // Every defined enum value gets an entry, with or without an attribute. Get returns
            // null only for a value outside the defined members, such as an integer cast to
            // OperationStatus.
            foreach (var operationStatus in (OperationStatus[])Enum.GetValues(typeof(OperationStatus)))
            {
                operationStatusDescriptions[operationStatus] = new OperationStatusDescription(operationStatus);
            }

            return operationStatusDescriptions;
        }

        private static OperationStatusDescriptionAttribute GetAttribute(OperationStatus operationStatus)
        {
            // Looks the field up by the value's name. An undefined value's ToString is a number,
            // which matches no member, so the result is null.
            var memberInfo = OperationStatusType.GetMember(operationStatus.ToString()).FirstOrDefault();
            return memberInfo?.GetCustomAttributes<OperationStatusDescriptionAttribute>().FirstOrDefault();
        }

        public static OperationStatusDescription Get(OperationStatus status)
        {
            return Descriptions.Value.TryGetValue(status, out var description) ? description : null;
        }
    }

    /// <summary>
    /// Restricted to fields because enum members are fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class OperationStatusDescriptionAttribute : Attribute
    {
        public OperationStatusDescriptionAttribute(string businessErrorCode = null, string description = null)
        {
            BusinessErrorCode = businessErrorCode;
            Description = description;
        }

        public string Description { get; set; }
        public string BusinessErrorCode { get; set; }
    }
}
