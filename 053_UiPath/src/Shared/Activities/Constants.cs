using UiPath.Shared.Activities.Business;

namespace UiPath.Shared.Activities
{
    internal static class Constants
    {
        public const string RemoveBlankTextOption = SharedMetadataInfoKeys.RemoveBlankTextOption;
    }
}
