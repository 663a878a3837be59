/*
 * Gets a Word application over COM, either the instance already running or a newly created one.
 * Failure is reported as WordException with the WordNotFound message, and each method releases
 * what it acquired when it cannot return an Application.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using UiPath.Shared;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;

namespace UiPath.Word.Windows.Utilities
{
    internal static class WordAppHelpers
    {
        private const string WordProcessName = "Word.Application";

        public static Microsoft.Office.Interop.Word.Application AttachToOpenWord()
        {
            // Declared outside the try so the catch can release whatever GetActiveObject returned;
            // if that call threw, obj is still null and the release does nothing.
            object obj = null;
            try
            {
                obj = UiMarshal.GetActiveObject(WordProcessName);
                if (obj is Microsoft.Office.Interop.Word.Application wordApplication)
                {
                    return wordApplication;
                }
                else
                {
                    obj.ReleaseComObject();
                }

                throw new WordException(UiPath_Word.WordNotFound);
            }
            catch
            {
                obj.ReleaseComObject();
                throw;
            }
        }

        public static Microsoft.Office.Interop.Word.Application StartNewApplication(bool setVisible = true)
        {
            Microsoft.Office.Interop.Word.Application wordApplication = null;
            try
            {
                // Creates the COM class with this fixed CLSID. If the result is not an
                // Application, the cast yields null and the next line throws, which the catch
                // turns into WordNotFound.
                var type = Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046"));
                var wordAppTyped = Activator.CreateInstance(type) as Microsoft.Office.Interop.Word.Application;

                // Alerts are turned off so that Word raises no dialogs waiting for a user.
                wordAppTyped.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                wordApplication = wordAppTyped;
                if (setVisible)
                {
                    wordApplication.Visible = setVisible;
                }
            }
            catch (Exception ex)
            {
                // wordApplication is assigned only after the alert setting succeeds, so after an
                // earlier failure it is null and the release does nothing; the original exception
                // goes only to the trace.
                wordApplication.ReleaseComObject();
                Trace.TraceWarning(ex.ToString());
                throw new WordException(UiPath_Word.WordNotFound);
            }

            return wordApplication;
        }
    }
}
