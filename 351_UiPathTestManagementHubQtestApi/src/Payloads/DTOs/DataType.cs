/*
 * Numeric data-type codes for fields; QtestApiConstants exposes TextArea as an int.
 */
namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs
{
    public enum DataType
    {
        TextBox = 1,
        TextArea = 2,
        Url = 12
    }
}
