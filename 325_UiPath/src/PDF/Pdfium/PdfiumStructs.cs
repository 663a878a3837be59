using System;
using System.Runtime.InteropServices;

namespace UiPath.PDF.Pdfium
{
    // The structures that PdfiumMethods hands to PDFium, laid out as PDFium's public headers declare them;
    // callbacks are function pointers (IntPtr).

    [StructLayout(LayoutKind.Sequential)]
    internal struct FX_DOWNLOADHINTS
    {
        public int version;
        public IntPtr AddSegment;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct UNSUPPORT_INFO
    {
        public int version;
        public IntPtr FSDK_UnSupport_Handler;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IFSDK_PAUSE
    {
        public int version;
        public IntPtr NeedToPauseNow;
        public IntPtr user;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_FILEWRITE_
    {
        public int version;
        public IntPtr WriteBlock;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_SYSFONTINFO
    {
        public int version;
        public IntPtr Release;
        public IntPtr EnumFonts;
        public IntPtr MapFont;
        public IntPtr GetFont;
        public IntPtr GetFontData;
        public IntPtr GetFaceName;
        public IntPtr GetFontCharset;
        public IntPtr DeleteFont;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FS_MATRIX
    {
        public float a, b, c, d, e, f;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FS_RECTF
    {
        public float left, top, right, bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_LIBRARY_CONFIG_
    {
        public int version;
        public IntPtr m_pUserFontPaths;
        public IntPtr m_pIsolate;
        public uint m_v8EmbedderSlot;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_FILEACCESS
    {
        public uint m_FileLen;
        public IntPtr m_GetBlock;
        public IntPtr m_Param;
    }
}
