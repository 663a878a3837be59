/*
 * Calls Docotic.Init() once, when IsEnabled is first read, and keeps the outcome. An exception is
 * traced as an error and yields false instead of propagating.
 */
using System.Diagnostics;
using UiPath.Semantic.Activities.Licensing;

namespace UiPath.Semantic.Activities.Services
{
    internal static class PdfServiceLibrary
    {
        public static bool IsEnabled { get; } = TryInitInternalLibrary();

        private static bool TryInitInternalLibrary()
        {
            try
            {
                Docotic.Init();
                return true;
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                return false;
            }
        }
    }
}
