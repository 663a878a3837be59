using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>
    /// The calls into PDFium (the served native library) that the stand-in uses to render pages. PDFium is not thread-safe, so every call holds one lock.
    /// </summary>
    internal static class Pdfium
    {
        private const string Library = "pdfium";
        private const int BitmapFormatBgra = 4;
        private const int RenderAnnotations = 0x01;
        private static readonly object s_lock = new object();
        private static bool s_initialized;

        [DllImport(Library)] private static extern void FPDF_InitLibrary();
        [DllImport(Library)] private static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, [MarshalAs(UnmanagedType.LPStr)] string password);
        [DllImport(Library)] private static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Library)] private static extern uint FPDF_GetLastError();
        [DllImport(Library)] private static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
        [DllImport(Library)] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Library)] private static extern float FPDF_GetPageWidthF(IntPtr page);
        [DllImport(Library)] private static extern float FPDF_GetPageHeightF(IntPtr page);
        [DllImport(Library)] private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);
        [DllImport(Library)] private static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport(Library)] private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport(Library)] private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

        /// <summary>
        /// Renders the page at the resolution and zoom given (a page of W points is W / 72 * dpi * zoom / 100
        /// pixels wide; the page's rotation is applied) over the background colour, and writes it as PNG or JPEG.
        /// </summary>
        public static void RenderPage(byte[] data, string password, int pageIndex, PdfDrawOptions options, Stream output)
        {
            CopyBesideAssembly();
            WithDocument(data, password, document =>
            {
                var page = FPDF_LoadPage(document, pageIndex);
                if (page == IntPtr.Zero)
                    throw new ArgumentOutOfRangeException(nameof(pageIndex));
                try
                {
                    var scale = options.Zoom / 100.0 / 72.0;
                    var pageWidth = FPDF_GetPageWidthF(page);
                    var pageHeight = FPDF_GetPageHeightF(page);
                    var width = Math.Max(1, (int)Math.Round(pageWidth * scale * options.HorizontalResolution));
                    var height = Math.Max(1, (int)Math.Round(pageHeight * scale * options.VerticalResolution));
                    if (options.FitSize != null)
                    {
                        var fitX = options.FitSize.Width / pageWidth;
                        var fitY = options.FitSize.Height / pageHeight;
                        if (options.KeepAspectRatio)
                            fitX = fitY = Math.Min(fitX, fitY);
                        width = Math.Max(1, (int)Math.Round(pageWidth * fitX));
                        height = Math.Max(1, (int)Math.Round(pageHeight * fitY));
                        options.HorizontalResolution = 72 * fitX;
                        options.VerticalResolution = 72 * fitY;
                    }
                    using (var image = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                    {
                        image.SetResolution((float)options.HorizontalResolution, (float)options.VerticalResolution);
                        var bits = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        try
                        {
                            var bitmap = FPDFBitmap_CreateEx(width, height, BitmapFormatBgra, bits.Scan0, bits.Stride);
                            FPDFBitmap_FillRect(bitmap, 0, 0, width, height, (uint)options.BackgroundColor.Color.ToArgb());
                            FPDF_RenderPageBitmap(bitmap, page, 0, 0, width, height, 0, RenderAnnotations);
                            FPDFBitmap_Destroy(bitmap);
                        }
                        finally
                        {
                            image.UnlockBits(bits);
                        }

                        image.Save(output, options.Format == PdfDrawFormat.Jpeg ? ImageFormat.Jpeg : options.Format == PdfDrawFormat.Tiff ? ImageFormat.Tiff : ImageFormat.Png);
                    }
                }
                finally
                {
                    FPDF_ClosePage(page);
                }

                return true;
            });
        }

        /// <summary>
        /// A test runner may run a shadow copy of this assembly, away from the libpdfium.so copied beside it
        /// (where the runtime looks for it): the library is then copied beside the shadow copy too, before
        /// the first method that calls into it is compiled.
        /// </summary>
        private static void CopyBesideAssembly()
        {
            var assembly = typeof(Pdfium).Assembly;
            var origin = Path.Combine(Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath) ?? ".", "libpdfium.so");
            var beside = Path.Combine(Path.GetDirectoryName(assembly.Location) ?? ".", "libpdfium.so");
            if (File.Exists(origin) && !File.Exists(beside))
                File.Copy(origin, beside);
        }

        private static T WithDocument<T>(byte[] data, string password, Func<IntPtr, T> action)
        {
            lock (s_lock)
            {
                if (!s_initialized)
                {
                    FPDF_InitLibrary();
                    s_initialized = true;
                }

                var pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    var document = FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), data.Length, password);
                    if (document == IntPtr.Zero)
                        throw new IOException($"PDFium could not open the document (error {FPDF_GetLastError()}).");
                    try
                    {
                        return action(document);
                    }
                    finally
                    {
                        FPDF_CloseDocument(document);
                    }
                }
                finally
                {
                    pinned.Free();
                }
            }
        }
    }
}
