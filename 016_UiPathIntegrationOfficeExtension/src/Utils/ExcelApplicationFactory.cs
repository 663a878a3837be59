/*
 * Creates a COM object from a fixed CLSID through Activator.CreateInstance and returns it cast to
 * the Excel interop Application type.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class ExcelApplicationFactory : IExcelApplicationFactory
    {
        public Application Create()
        {
            return (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
        }
    }
}
