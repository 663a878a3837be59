/*
 * Builds per-user pipe names, so a server and a client of the same user meet on one pipe for a
 * given server name.
 */
using System;

namespace UiPath.MainSessionServer.Shared
{
    public static class NamedPipeHelper
    {
        /// <summary>
        /// The doubled braces survive interpolation as a {0} placeholder. The user name is fixed
        /// when the type is first used.
        /// </summary>
        static readonly string PipeNameTemplate = $"UiPath_MainSessionServer_{Environment.UserName}_{{0}}";

        public static string GetServerPipeName(string name)
        {
            return string.Format(PipeNameTemplate, name);
        }
    }
}
