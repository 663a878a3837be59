using System;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Configuration
{
    /// <summary>
    /// What the plug-in needs before it registers: the native Git library loads.
    /// </summary>
    public static class Prerequisites
    {
        public static bool AreMet()
        {
            try
            {
                // The features are read from the native library, so this fails where it can't load.
                var features = GlobalSettings.Version.Features;
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is TypeInitializationException || e is EntryPointNotFoundException || e is BadImageFormatException)
            {
                UiPath.Shared.ExceptionMethods.Trace(e, nameof(AreMet));
                return false;
            }
        }
    }
}
