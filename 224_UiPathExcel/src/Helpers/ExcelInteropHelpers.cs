/*
 * Static helpers for Excel COM automation. They attach to a running Excel or start a new one,
 * compare the major version against Office constants, and fetch window handles and process ids.
 * They also quit Excel when nothing is open and build scan-code keyboard input arrays for
 * NativeMethods. Every version-dependent helper goes through TryGetMajorVersion, which parses the
 * text before the first dot of Application.Version and throws ExcelException when that text is
 * null or not numeric.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Excel.Properties;
using UiPath.Shared;

namespace UiPath.Excel.Helpers
{
    using Workbook = Microsoft.Office.Interop.Excel.Workbook;
    using Windows = Microsoft.Office.Interop.Excel.Windows;

    internal static class ExcelInteropHelpers
    {
        /// <summary>
        /// Major version numbers as reported by Application.Version. For example, "16.0" parses to
        /// 16, which IsOffice2010OrNewer compares against Office2010 (14).
        /// </summary>
        internal static class OfficeMajorVersions
        {
            public const int Office97 = 7;
            public const int Office98 = 8;
            public const int OfficeXP = 10;
            public const int Office2003 = 11;
            public const int Office2007 = 12;
            public const int Office2010 = 14;
            public const int Office2013 = 15;
            public const int Office2016 = 16;
        }

        public static Microsoft.Office.Interop.Excel.Application AttachToOpenExcel()
        {
            Microsoft.Office.Interop.Excel.Application excel = null;
            try
            {
                // Gets the instance registered as active for the "Excel.Application" ProgID.
                excel =
                    (Microsoft.Office.Interop.Excel.Application)UiMarshal.GetActiveObject("Excel.Application");
                // Reading Workbooks makes an inaccessible instance throw here; it is then released
                // and the exception rethrown.
                Marshal.ReleaseComObject(excel.Workbooks);
            }
            catch (Exception)
            {
                if (excel != null)
                {
                    Marshal.ReleaseComObject(excel);
                }

                throw;
            }

            return excel;
        }

        public static Microsoft.Office.Interop.Excel.Application StartNewApplication(ExcelStartOptions options)
        {
            // SecondsToWait is converted to milliseconds, so 30 becomes 30000. Any start method
            // other than Automation goes through ExcelStartProcessAndAttach.
            return options.StartMethod == ExcelStartMethod.Automation ? GetNewComApplication() : ExcelStartProcessAndAttach.GetNewExcelApplication(options.SecondsToWait * 1000, null);
        }

        public static bool IsOffice2010OrNewer(this Microsoft.Office.Interop.Excel.Application excelApp)
        {
            return IsVersionAtLeast(excelApp, OfficeMajorVersions.Office2010);
        }

        /// <summary>
        /// The bound is inclusive, so Office 2010 (14) counts as both 2010-or-newer and
        /// 2010-or-older.
        /// </summary>
        public static bool IsOffice2010OrOlder(Microsoft.Office.Interop.Excel.Application excelApp)
        {
            return IsVersionAtMost(excelApp, OfficeMajorVersions.Office2010);
        }

        /// <summary>
        /// The workbook's window is looked up in Windows by the workbook's Name, and both wrappers
        /// are released when the using blocks exit.
        /// </summary>
        public static IntPtr GetWorkbookHwnd(this Microsoft.Office.Interop.Excel.Application excelApp, Workbook worbook)
        {
            using (excelApp.Windows.DisposeWithReleaseComObject(out Windows windows))
            using (windows[worbook.Name].DisposeWithReleaseComObject(out Window win))
            {
                return GetWindowHwnd(win);
            }
        }

        /// <summary>
        /// Returns the application's main window handle, reached through the ProtectedViewWindows
        /// collection.
        /// </summary>
        public static IntPtr GetProtectedWorkbookHwnd(Microsoft.Office.Interop.Excel.Application excelApp, Workbook worbook)
        {
            using (excelApp.ProtectedViewWindows.DisposeWithReleaseComObject(out ProtectedViewWindows windows))
            {
                return GetProtectedWindowHwnd(windows);
            }
        }

        public static IntPtr GetWindowHwnd(this Window window)
        {
            using (window.Application
                .DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Application app))
            {
                // On Office 2010 or older the application window's handle is returned; on newer
                // versions it is the handle of the window itself.
                if (IsOffice2010OrOlder(app))
                    return (IntPtr)window.Application.Hwnd;
            }

            return (IntPtr)window.Hwnd;
        }

        public static IntPtr GetProtectedWindowHwnd(ProtectedViewWindows window)
        {
            return (IntPtr)window.Application.Hwnd;
        }

        public static int GetProcessId(this Microsoft.Office.Interop.Excel.Application excelInstance)
        {
            // Finds the process that owns the application's main window handle.
            NativeMethods.GetWindowThreadProcessId(excelInstance.Hwnd, out int pid);
            return pid;
        }

        /// <summary>
        /// Quits only when both the Workbooks and the ProtectedViewWindows counts are zero. On
        /// versions before 2010 protWBs is null, so the method returns false without quitting.
        /// </summary>
        public static bool QuitExcelIfNoDocumentsOpen(Microsoft.Office.Interop.Excel.Application app, Action<Microsoft.Office.Interop.Excel.Application> beforeQuitAction)
        {
            // quit if no other workbooks or protected views exist;
            // normally Excel.Workbooks should be enough, but in some errors some workbooks might be open in the protected views
            bool quitSuccessful = false;
            ProtectedViewWindows protWBs = IsOffice2010OrNewer(app) ? app.ProtectedViewWindows : null;
            Workbooks workbooks = app.Workbooks;
            // The collections are read before this try, so a failure while reading them propagates
            // to the caller.
            try
            {
                if (workbooks != null && workbooks.Count == 0 &&
                    protWBs != null && protWBs.Count == 0)
                {
                    // Set before beforeQuitAction and Quit, so the result stays true even if
                    // either of them throws, because that exception is swallowed.
                    quitSuccessful = true;
                    beforeQuitAction(app);
                    app.Quit();
                }
            }
            catch (Exception) { }
            finally
            {
                // Both collections are released and set to null whether or not quitting succeeded.
                MarshalHelpers.ReleaseAndClearComObject(ref protWBs);
                MarshalHelpers.ReleaseAndClearComObject(ref workbooks);
            }
            return quitSuccessful;
        }

        /// <summary>
        /// Presses are followed by releases in reverse order. For keys [A, B, C] the result is A,
        /// B, C down, then C, B, A up; at i = 3 the index 3*2-1-3 = 2 picks C.
        /// </summary>
        public static NativeMethods.Input[] GetKeyboarInput(ushort[] keysToPress)
        {
            // for every key, we'll have a key down and a key up event
            NativeMethods.Input[] inputData = new NativeMethods.Input[keysToPress.Length * 2];
            for (int i = 0; i < keysToPress.Length; i++)
            {
                inputData[i] = GetKeyInput(keysToPress[i], NativeMethods.KeyEventF.KeyDown);
            }
            // for ups, we'll use the keys up in reverse order of their down map position
            for (int i = keysToPress.Length; i < keysToPress.Length * 2; i++)
            {
                inputData[i] = GetKeyInput(keysToPress[keysToPress.Length * 2 - 1 - i], NativeMethods.KeyEventF.KeyUp);
            }
            return inputData;
        }

        /// <summary>
        /// Sends the value as a hardware scan code, with wVk 0 and the Scancode flag OR-ed into the
        /// down/up flag.
        /// </summary>
        private static NativeMethods.Input GetKeyInput(ushort key, NativeMethods.KeyEventF keyEventF)
        {
            return new NativeMethods.Input
            {
                type = NativeMethods.InputType.KEYBOARD,
                u = new NativeMethods.InputUnion
                {
                    ki = new NativeMethods.KeyboardInput
                    {
                        wVk = 0,
                        wScan = key,
                        dwFlags = (uint) keyEventF | (uint) NativeMethods.KeyEventF.Scancode,
                        dwExtraInfo = NativeMethods.GetMessageExtraInfo()
                    }
                }
            };
        }

        /// <summary>
        /// Creates a new Excel through COM with one sheet per new workbook, alerts off and
        /// link-update prompts off; any failure is wrapped in ExcelException with the
        /// cannot-connect message.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Application GetNewComApplication()
        {
            Microsoft.Office.Interop.Excel.Application excel = null;
            try
            {
                excel = new Microsoft.Office.Interop.Excel.Application
                {
                    SheetsInNewWorkbook = 1,
                    DisplayAlerts = false,
                    AskToUpdateLinks = false
                };
            }
            catch (Exception ex)
            {
                if (excel != null)
                {
                    Marshal.ReleaseComObject(excel);
                }

                throw new ExcelException(UiPath_Excel.CannotConnectToExcel, ex);
            }

            return excel;
        }

        /// <summary>
        /// Keeps the text before the first dot and parses it with en-US culture. "16.0" becomes 16,
        /// and a string with no dot, such as "15", is parsed whole. The method either returns true
        /// or throws.
        /// </summary>
        private static bool TryGetMajorVersion(Microsoft.Office.Interop.Excel.Application excelApp, out int version)
        {
            version = -1;
            string str = excelApp.Version;
            if (str is null)
            {
                throw new ExcelException("Could not determine Microsoft Excel version");
            }
            int dotIndex = str.IndexOf('.');
            if (dotIndex < 0)
            {
                dotIndex = str.Length;
            }
            str = str.Substring(0, dotIndex);
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.GetCultureInfo("en-US"), out version))
            {
                return true;
            }
            throw new ExcelException("Could not parse Microsoft Excel version: $" + str);
        }

        /// <summary>
        /// True when the parsed major version is greater than or equal to the given one.
        /// </summary>
        private static bool IsVersionAtLeast(Microsoft.Office.Interop.Excel.Application excelApp, int excelMajorVersion)
        {
            if (!TryGetMajorVersion(excelApp, out int version))
            {
                return false;
            }

            return version >= excelMajorVersion;
        }

        /// <summary>
        /// True when the parsed major version is less than or equal to the given one.
        /// </summary>
        private static bool IsVersionAtMost(Microsoft.Office.Interop.Excel.Application excelApp, int excelMajorVersion)
        {
            if (!TryGetMajorVersion(excelApp, out int version))
            {
                return false;
            }

            return version <= excelMajorVersion;
        }
    }
}
