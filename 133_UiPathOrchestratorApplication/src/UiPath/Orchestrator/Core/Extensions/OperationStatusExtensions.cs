using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class OperationStatusExtensions
    {
        /// <summary>
        /// The text shown for a licensing status: its description, after its business error code
        /// where it has one (ERR1060: License expired.); the status name when it has no description.
        /// </summary>
        public static string GetDisplayValue(this OperationStatus status)
        {
            var description = OperationStatusDescription.Get(status);
            if (description?.Description == null)
            {
                return status.ToString();
            }

            return description.BusinessErrorCode == null
                ? description.Description
                : $"{description.BusinessErrorCode}: {description.Description}";
        }
    }
}
