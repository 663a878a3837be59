/*
 * Returns the folder that holds the running assembly, taken from its CodeBase URI.
 */
using System;
using System.IO;
using System.Reflection;

namespace UiPath.IdentityServer.Application.Helpers
{
    public static class AssemblyHelper
    {
        public static string GetAssemblyDirectory()
        {
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            // UriBuilder plus UnescapeDataString turn the file URI into a plain local path, with
            // escapes such as %20 decoded.
            var builder = new UriBuilder(codeBase);
            var path = Uri.UnescapeDataString(builder.Path);
            return Path.GetDirectoryName(path);
        }
    }
}
