using System;
using System.Runtime.InteropServices;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Exceptions of known causes outside the workflow domain, which are traced instead of reported.
    /// </summary>
    internal static class KnownIssues
    {
        /// <summary>CLIPBRD_E_CANT_OPEN: another program holds the clipboard.</summary>
        private const int ClipboardCantOpen = unchecked((int)0x800401D0);

        /// <summary>The id of the clipboard issue the exception shows, else null.</summary>
        public static string GetKnownClipboardIssueId(Exception e)
        {
            return e is COMException && e.HResult == ClipboardCantOpen ? nameof(ClipboardCantOpen) : null;
        }
    }
}
