using System;
using System.IO;

namespace Enterprise.Tests
{
    /// <summary>
    /// One roaming settings folder for the whole run (Mono's roaming folder follows XDG_CONFIG_HOME),
    /// set once and kept: test classes run side by side, and Mono keeps the key store path it first
    /// found, so the folder must neither change nor vanish while tests run.
    /// </summary>
    internal static class ConfigFolder
    {
        public static readonly string Path = Create();

        private static string Create()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "enterprise-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }
    }
}
