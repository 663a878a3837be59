using System.Linq;
using UAParser;

namespace UiPath.Orchestrator.Web.Common.Helpers
{
    /// <summary>
    /// A user agent text read into its browser and operating system (by the ua-parser rules).
    /// </summary>
    public class UserAgent
    {
        private static readonly Parser Parser = Parser.GetDefault();

        public UserAgent(string userAgentText)
        {
            Text = userAgentText;
            var client = Parser.Parse(userAgentText);
            Browser = client.UA.Family;
            BrowserVersion = string.Join(".", new[] { client.UA.Major, client.UA.Minor }.Where(x => !string.IsNullOrEmpty(x)));
            OperatingSystem = client.OS.Family;
        }

        public string Text { get; }

        public string Browser { get; }

        public string BrowserVersion { get; }

        public string OperatingSystem { get; }
    }
}
