/*
 * Holds the forward-slash character used as a URI path separator.
 */
namespace UiPath.Studio.SourceControl.Shared.ViewModels.Validation
{
    public static class UriConstants
    {
        public const char Separator = '/';
    }
}
