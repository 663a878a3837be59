/*
 * Exception raised when an Office path, binary type, version or type library key cannot be
 * determined; GetInfoForOfficeApplications catches it and falls back per app.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    [Serializable]
    public class RepairActionException : Exception
    {
        public RepairActionException()
        {
        }

        public RepairActionException(string message)
            : base(message)
        {
        }
        public RepairActionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Required by [Serializable] so the exception can be deserialized.
        /// </summary>
        protected RepairActionException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }

}
