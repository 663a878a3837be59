/*
 * Shared command-line names: the automation selector, the start verb, and the required URL
 * option's short name, long name and help text.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Configuration
{
    public static class AutomationCli
    {
        public const string MainSelector = "automation";

        public const string Start = "start";

        public static class Url
        {
            public const char ShortName = 'u';
            public const string LongName = "url";

            public const string HelpText = "URL to listen on";
        }
    }
}
