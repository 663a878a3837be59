/*
 * Releases one COM reference held by any value; null and non-COM values are left alone.
 */
using System.Runtime.InteropServices;

namespace UiPath.Word.Utilities
{
    internal static class ComReleaseHelper
    {
        public static void ReleaseComObject<T>(this T obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
