/*
 * Logs an exception and then each inner exception in turn. For each one it traces at error level
 * and writes the type name, message and stack trace to the logger's error writer.
 */
using System;
using System.Diagnostics;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class ITaggedLoggerExtensions
    {
        public static void Exception(this ITaggedLogger logger, Exception ex)
        {
            while (ex != null)
            {
                ex.Trace(TraceEventType.Error);
                // Without a logger, only the outermost exception is traced before returning.
                if (logger == null)
                {
                    return;
                }

                logger.Error?.Write($"[{ex.GetType().Name}] - {ex.Message}");
                logger.Error?.Write(ex.StackTrace);
                ex = ex.InnerException;
            }
        }
    }
}
