/*
 * Throws NotSupportedException when the provider reports the directory as not configured, with a
 * localized message naming the directory and the provider's display name.
 */
using System;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Extensions
{
    public static class SourceControlProviderExtensions
    {
        public static void ThrowIfNotConfigured(this ISourceControlProvider sourceControl, string directory)
        {
            if (!sourceControl.IsConfigured(directory))
            {
                throw new NotSupportedException(string.Format(Studio.SourceControl.Shared.LocalizationResources.Resources.PathNotVersioned, directory, sourceControl.DisplayName));
            }
        }
    }
}
