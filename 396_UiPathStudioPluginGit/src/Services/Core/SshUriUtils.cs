/*
 * Regex helpers for SSH remote addresses. One extracts the user name before "@", and the other
 * checks for the user@host:path form.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using SourceControl.Shared.Services.UI;

    using System.IO.Abstractions;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Text.RegularExpressions;

    using Contracts;

    using Interfaces.Core;

    using UiPath.Studio.Shared;
    using UiPath.Studio.Shared.Utilities;

    public static class SshUriUtils
    {
        public static string GetSshUser(string uri)
        {
            var regex = Regex.Match(uri, "(ssh://)?(?<user>\\w+)@");
            if (regex.Success)
            {
                return regex.Groups.OfType<Group>().Last().Value;
            }

            return null;
        }

        public static bool IsSshUri(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return false;
            }

            return Regex.Match(uri, "([-\\w.]+@[-\\w.]+):(\\/\\/)?(.*?)(\\/?|\\#[-\\d\\w._]+?)$").Success;
        }
    }
}
