using System;

namespace UiPath.Excel.OLE
{
    /// <summary>
    /// Structured storage access modes, with the values of the Windows STGM flags.
    /// </summary>
    [Flags]
    public enum STGM
    {
        Direct = 0x00000000,
        Read = 0x00000000,
        Write = 0x00000001,
        ReadWrite = 0x00000002,
        ShareExclusive = 0x00000010,
        ShareDenyWrite = 0x00000020,
        ShareDenyRead = 0x00000030,
        ShareDenyNone = 0x00000040,
        Create = 0x00001000,
        Transacted = 0x00010000
    }
}
