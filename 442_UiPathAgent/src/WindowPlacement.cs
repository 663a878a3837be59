/*
 * Saves and restores a native window's placement as XML through the Win32 GetWindowPlacement and
 * SetWindowPlacement calls. GetPlacement serializes the WINDOWPLACEMENT structure to a UTF-8 XML
 * string. SetPlacement parses such a string, or uses the given default when the string is null or
 * empty, then applies it to the window.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace UiPath.Agent
{
    public static class WindowPlacement
    {
        /// <param name="defaultPlacement"> WINDOWPLACE structure to be passed in case none is provided.</param>
        public static void SetPlacement(IntPtr windowHandle, string placementXml, WINDOWPLACEMENT defaultPlacement)
        {
            try
            {
                WINDOWPLACEMENT placement;
                if (string.IsNullOrEmpty(placementXml))
                    placement = defaultPlacement;
                else
                    using (MemoryStream memoryStream = new MemoryStream(encoding.GetBytes(placementXml)))
                        placement = (WINDOWPLACEMENT)serializer.Deserialize(memoryStream);


                // The Win32 call needs the structure size, so it is set here rather than taken
                // from the XML, and the flags are cleared.
                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                // A window saved while minimized is restored as normal, so it does not reopen
                // minimized.
                placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
                SetWindowPlacement(windowHandle, ref placement);
            }
            catch (InvalidOperationException)
            {
                // Parsing placement XML failed. Fail silently.
            }
        }

        public static string GetPlacement(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement = default(WINDOWPLACEMENT);
            GetWindowPlacement(windowHandle, out placement);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    WindowPlacement.serializer.Serialize(xmlTextWriter, placement);
                    byte[] bytes = memoryStream.ToArray();
                    return WindowPlacement.encoding.GetString(bytes);
                }
            }
        }


        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// The same encoding both reads and writes. The serializer is built once and reused,
        /// because building an XmlSerializer is costly.
        /// </summary>
        private static System.Text.Encoding encoding = new System.Text.UTF8Encoding();
        private static XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));
    }
}
