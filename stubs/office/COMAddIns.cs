// Stand-in for the Office shared library's add-in list: the members that part 016 calls on the
// list an Office program hands out. No Office program runs here, so only such a program (or a
// caller's own implementation) fills it.
using System.Collections;

namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj
    {
    }

    /// <summary>
    /// One add-in of the program: its description and whether it is loaded.
    /// </summary>
    public interface COMAddIn : _IMsoDispObj
    {
        string Description { get; set; }
        bool Connect { get; set; }
    }

    /// <summary>
    /// The program's add-ins; Item takes a position counted from 1, or an add-in's identifier.
    /// </summary>
    public interface COMAddIns : _IMsoDispObj, IEnumerable
    {
        COMAddIn Item(object Index);
        int Count { get; }
    }
}
