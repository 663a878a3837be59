/*
 * Icon name strings, Information and Error, for execution responses.
 */
namespace UiPath.Integration.OfficeExtensions
{
    internal static class ExecutionResponseIcons
    {
        public const string Information = "Information";
        public const string Error = "Error";
    }
}
