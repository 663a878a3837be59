using System;
using System.Web;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.ProtocolHandler
{
    public static class UiPathProtocolBootstrapper
    {
        public static void Main()
        {
            var (consentCode, domain) = GetTokenAndDomain(Environment.GetCommandLineArgs());
            var uiPathWebProtocol = new UiPathWebProtocol(consentCode, domain);
            uiPathWebProtocol.Show();
        }

        public static (int, string) GetTokenAndDomain(string[] allArguments)
        {
            int consentCode = 0;
            var domain = string.Empty;
            try
            {
                // The scheme is lowercased, and Contains is case-sensitive, so a differently cased
                // scheme or a missing second argument keeps the defaults 0 and empty.
                if (allArguments[1].Contains("UiPath-web".ToLower() + "://"))
                {
                    var @params = allArguments[1].Split(new string[] { "UiPath-web".ToLower() + "://" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var nvc = HttpUtility.ParseQueryString(@params);

                    // A missing key gives 0, because Convert.ToInt32(null) returns 0. A
                    // non-numeric value throws before domain is set, so both defaults are
                    // returned.
                    consentCode = Convert.ToInt32(nvc["consentCode"]);
                    domain = nvc["Origin"];
                }
            }
            catch (Exception ex)
            {
                Log.Error(typeof(UiPathProtocolBootstrapper), ex, "Invalid arguments - " + ex.Message);
            }

            return (consentCode, domain);
        }
    }
}
