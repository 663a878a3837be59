/*
 * Exception carrying the DefectKpisNotAvailable error code, built from a message and optional
 * extra data.
 */
namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class UnsupportedDefectKpiServiceException : CustomException
    {
        public UnsupportedDefectKpiServiceException(string message)
            : base(ApplicationErrorCode.DefectKpisNotAvailable, message)
        {
        }

        /// <summary>
        /// The dictionary and single-pair overloads differ only in the form in which the extra data
        /// reaches the base constructor.
        /// </summary>
        public UnsupportedDefectKpiServiceException(string message, IDictionary<string, object> data)
           : base(ApplicationErrorCode.DefectKpisNotAvailable, message, data)
        {
        }

        public UnsupportedDefectKpiServiceException(string message, KeyValuePair<string, object> data)
           : base(ApplicationErrorCode.DefectKpisNotAvailable, message, data)
        {
        }
    }
}
