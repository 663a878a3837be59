/*
 * Loads PNG images embedded in the assembly's manifest resources into static bitmaps, each read
 * once when the class is first used. At design time every bitmap is null.
 */
using System.Drawing;

namespace UiPath.ChildSession.Client
{
    internal static class InvariantResources
    {
        public static System.Drawing.Bitmap UiPathPip { get; } = Read("UiPathPip");
        public static System.Drawing.Bitmap Toggle0 { get; } = Read("Toggle0");
        public static System.Drawing.Bitmap Toggle1 { get; } = Read("Toggle1");
        public static System.Drawing.Bitmap Toggle2 { get; } = Read("Toggle2");
        public static System.Drawing.Bitmap Toggle3 { get; } = Read("Toggle3");

        private static System.Drawing.Bitmap Read(string fileName)
        {
            // Some designers are nervous, in case of an exception return `null` when in 'Designtime'
            // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
            switch (System.ComponentModel.LicenseManager.UsageMode)
            {
                case System.ComponentModel.LicenseUsageMode.Designtime:
                    return null;
            }

            using (var stream = typeof(InvariantResources).Assembly.GetManifestResourceStream(ComputeFullPngName(fileName)))
            {
                // The as cast gives null rather than throwing if the decoded image is not a
                // Bitmap.
                return System.Drawing.Image.FromStream(stream) as System.Drawing.Bitmap;
            }
        }
        private static string ComputeFullPngName(string name)
        {
            // For example, Read("Toggle0") resolves to
            // UiPath.ChildSession.Client.Resources.Toggle0.png, using this type's namespace as the
            // prefix.
            return typeof(InvariantResources).Namespace + ".Resources." + name + ".png";
        }
    }
}
