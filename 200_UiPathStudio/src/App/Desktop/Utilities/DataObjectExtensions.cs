using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace UiPath.Studio.App.Desktop.Utilities
{
    public static class DataObjectExtensions
    {
        /// <summary>The data of the format; null when the object holds none or it can't be read (the clipboard or drag source failed).</summary>
        public static object TryGetData(this IDataObject dataObject, string format)
        {
            try
            {
                return dataObject != null && dataObject.GetDataPresent(format) ? dataObject.GetData(format) : null;
            }
            catch (COMException)
            {
                return null;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
        }
    }
}
