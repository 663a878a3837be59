/*
 * Debug-only helpers that build output file paths for diagnostic images under the directory named
 * by a constant. Each method is marked Conditional("DEBUG"), so calls to it are removed from
 * builds that do not define DEBUG, and each returns at once when the directory constant is blank.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UiPath.TorvaVio.OCR.OMR;

namespace UiPath.TorvaVio.OCR
{
    internal static class Debug
    {
        private const string DebugPath = "";

        [Conditional("DEBUG")]
        public static void Draw(System.Drawing.Bitmap bitmap, string fileName)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            var path = Path.Combine(DebugPath, fileName);
        }

        [Conditional("DEBUG")]
        public static void Draw(System.Drawing.Bitmap bitmap, ref int counter, string suffix)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            // The counter is post-incremented through the ref, so consecutive calls number their
            // files in order: counter 3 with suffix "gray" gives "3.gray.png" and leaves the
            // caller's counter at 4.
            var filename = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.png", counter++, suffix);
            var path = Path.Combine(DebugPath, filename);
        }

        [Conditional("DEBUG")]
        public static void DrawCheckboxes(System.Drawing.Bitmap image, IEnumerable<Checkbox> checkboxes)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            // A new GUID in the name gives each call a distinct file, so repeated calls do not
            // overwrite each other.
            var path = Path.Combine(DebugPath, $"checkboxes-{(global::System.Guid.NewGuid())}.png");
        }
    }
}
