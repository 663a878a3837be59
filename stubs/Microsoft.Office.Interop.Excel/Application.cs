// Stand-in for Excel's application interface: the members that part 016 calls on an Excel started
// through COM (the members that 053+224 call are in ObjectModel.cs). Excel is a host program and is not rebuilt here; no Excel starts on this machine,
// so these are only filled by a running Excel or by a caller's own implementation.
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public partial interface Application
    {
        string Version { get; }
        string Path { get; }
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        COMAddIns COMAddIns { get; }
        void Quit();
    }

    /// <summary>
    /// Excel's application class, which "new Application()" creates through COM.
    /// </summary>
    [ComImport, Guid("00024500-0000-0000-C000-000000000046")]
    public class ApplicationClass
    {
    }

    /// <summary>
    /// An Excel add-in entry.
    /// </summary>
    public interface AddIn
    {
    }
}
