using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Pdf;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Tokens;

namespace BitMiracle.Docotic.Pdf
{
    public enum PdfImageCompression
    {
        None,
        Flate,
        Lzw,
        RunLength,
        Jpeg,
        Jpeg2000,
        Ccitt,
        Fax = Ccitt,
        Jbig2,
        JpegXR
    }

    /// <summary>
    /// An image of a page (read through PdfPig, changed through PDFsharp in the page's XObject of the same data),
    /// or one added to a document and not yet drawn (held as JPEG or PNG bytes).
    /// </summary>
    public sealed class PdfImage
    {
        private readonly IPdfImage _image;
        private readonly PdfPage _page;
        private byte[] _added;
        private int _addedWidth;
        private int _addedHeight;

        internal PdfImage(IPdfImage image, PdfPage page = null)
        {
            _image = image;
            _page = page;
        }

        /// <summary>An added image: JPEG data is kept, anything else System.Drawing reads is held as PNG.</summary>
        internal PdfImage(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(copy);
                using (var bitmap = new Bitmap(new MemoryStream(copy.ToArray())))
                {
                    SetAdded(ImageFormat.Jpeg.Equals(bitmap.RawFormat) ? copy.ToArray() : Encode(bitmap, ImageFormat.Png, 0), bitmap.Width, bitmap.Height);
                }
            }
        }

        public bool IsMask => _image?.IsImageMask == true;

        public PdfImage Mask => _image?.MaskImage == null ? null : new PdfImage(_image.MaskImage);

        public int Width => _added != null ? _addedWidth : _image.WidthInSamples;

        public int Height => _added != null ? _addedHeight : _image.HeightInSamples;

        public int BitsPerComponent => _added != null ? 8 : _image.BitsPerComponent;

        public int ComponentCount => _added != null ? 3 : _image.ColorSpaceDetails?.NumberOfColorComponents ?? 1;

        /// <summary>The last filter of the image's data.</summary>
        public PdfImageCompression Compression
        {
            get
            {
                if (_added != null)
                    return PdfImageCompression.Jpeg;
                if (!_image.ImageDictionary.Data.TryGetValue("Filter", out var filter) &&
                    !_image.ImageDictionary.Data.TryGetValue("F", out filter))
                    return PdfImageCompression.None;
                var name = filter is ArrayToken array ? array.Data.OfType<NameToken>().LastOrDefault()?.Data : (filter as NameToken)?.Data;
                switch (name)
                {
                    case "DCTDecode": case "DCT": return PdfImageCompression.Jpeg;
                    case "JPXDecode": return PdfImageCompression.Jpeg2000;
                    case "CCITTFaxDecode": case "CCF": return PdfImageCompression.Ccitt;
                    case "JBIG2Decode": return PdfImageCompression.Jbig2;
                    case "FlateDecode": case "Fl": return PdfImageCompression.Flate;
                    case "LZWDecode": case "LZW": return PdfImageCompression.Lzw;
                    case "RunLengthDecode": case "RL": return PdfImageCompression.RunLength;
                    default: return PdfImageCompression.None;
                }
            }
        }

        internal byte[] AddedData => _added;

        /// <summary>Writes the image as PNG; a JPEG image the page holds as such is written as it is.</summary>
        public void Save(Stream stream)
        {
            var data = _added ?? (_image.TryGetPng(out var png) ? png : _image.RawBytes.ToArray());
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Resamples the image to the size and stores it as JPEG of the given quality (the only compression done here).</summary>
        public void ResizeTo(int width, int height, PdfImageCompression compression, int quality)
        {
            if (compression != PdfImageCompression.Jpeg)
                throw new NotSupportedException("This stand-in resizes images into JPEG only");
            using (var bitmap = Decode())
            using (var resized = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(resized))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(bitmap, 0, 0, width, height);
                }

                StoreJpeg(resized, quality);
            }
        }

        public void RecompressWithJpeg(int quality)
        {
            using (var bitmap = Decode())
            {
                StoreJpeg(bitmap, quality);
            }
        }

        /// <summary>Stores a one-bit image with CCITT Group 4 compression (encoded by LibTiff).</summary>
        public void RecompressWithGroup4Fax()
        {
            byte[] data;
            int width, height;
            using (var bitmap = Decode())
            {
                width = bitmap.Width;
                height = bitmap.Height;
                data = EncodeGroup4(bitmap);
            }

            Replace(data, width, height, "/CCITTFaxDecode", 1, "/DeviceGray", parameters =>
            {
                parameters.Elements.SetInteger("/K", -1);
                parameters.Elements.SetInteger("/Columns", width);
                parameters.Elements.SetInteger("/Rows", height);
            });
        }

        private Bitmap Decode()
        {
            var data = _added ?? (_image.TryGetPng(out var png) ? png : _image.RawBytes.ToArray());
            using (var decoded = new Bitmap(new MemoryStream(data)))
            {
                return new Bitmap(decoded);
            }
        }

        private void StoreJpeg(Bitmap bitmap, int quality)
        {
            Replace(Encode(bitmap, ImageFormat.Jpeg, quality), bitmap.Width, bitmap.Height, "/DCTDecode", 8,
                "/DeviceRGB", null);
        }

        private void Replace(byte[] data, int width, int height, string filter, int bitsPerComponent, string colorSpace,
            Action<PdfDictionary> decodeParameters)
        {
            if (_added != null)
            {
                if (filter != "/DCTDecode")
                    throw new NotSupportedException("An added image is held as JPEG or PNG only");
                SetAdded(data, width, height);
                return;
            }

            var raw = _image.RawBytes.ToArray();
            _page.Document.Edit(document =>
            {
                var image = FindXObject(document.Pages[_page.Index].Resources, raw)
                            ?? throw new InvalidOperationException("The image is not among the page's own images");
                image.Stream.Value = data;
                image.Elements.SetInteger("/Length", data.Length);
                image.Elements.SetName("/Filter", filter);
                image.Elements.Remove("/DecodeParms");
                image.Elements.Remove("/Decode");
                image.Elements.SetInteger("/Width", width);
                image.Elements.SetInteger("/Height", height);
                image.Elements.SetInteger("/BitsPerComponent", bitsPerComponent);
                image.Elements.SetName("/ColorSpace", colorSpace);
                if (decodeParameters != null)
                {
                    var parameters = new PdfDictionary(document);
                    decodeParameters(parameters);
                    image.Elements["/DecodeParms"] = parameters;
                }
            });
        }

        private static PdfDictionary FindXObject(PdfDictionary resources, byte[] raw)
        {
            var xobjects = resources?.Elements.GetDictionary("/XObject");
            if (xobjects == null)
                return null;
            foreach (var key in xobjects.Elements.Keys)
            {
                var xobject = xobjects.Elements.GetDictionary(key);
                if (xobject?.Elements.GetName("/Subtype") == "/Image" && xobject.Stream != null && xobject.Stream.Value.SequenceEqual(raw))
                    return xobject;
                var nested = xobject?.Elements.GetName("/Subtype") == "/Form" ? FindXObject(xobject.Elements.GetDictionary("/Resources"), raw) : null;
                if (nested != null)
                    return nested;
            }

            return null;
        }

        private void SetAdded(byte[] data, int width, int height)
        {
            _added = data;
            _addedWidth = width;
            _addedHeight = height;
        }

        private static byte[] Encode(Image image, ImageFormat format, int quality)
        {
            using (var stream = new MemoryStream())
            {
                if (format.Equals(ImageFormat.Jpeg))
                {
                    var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                        image.Save(stream, encoder, parameters);
                    }
                }
                else
                {
                    image.Save(stream, format);
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Group 4 data of the image made one-bit (dark pixels black): a one-strip TIFF is written with
        /// LibTiff and its strip read back.
        /// </summary>
        private static byte[] EncodeGroup4(Bitmap bitmap)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            using (var stream = new MemoryStream())
            {
                using (var tiff = Tiff.ClientOpen("g4", "w", stream, new KeepOpenTiffStream()))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, width);
                    tiff.SetField(TiffTag.IMAGELENGTH, height);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                    tiff.SetField(TiffTag.COMPRESSION, LibTiff.Classic.Compression.CCITTFAX4);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tiff.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
                    var row = new byte[(width + 7) / 8];
                    for (var y = 0; y < height; y++)
                    {
                        Array.Clear(row, 0, row.Length);
                        for (var x = 0; x < width; x++)
                        {
                            if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                                row[x / 8] |= (byte)(0x80 >> (x % 8));
                        }

                        tiff.WriteScanline(row, y);
                    }
                }

                stream.Seek(0, SeekOrigin.Begin);
                using (var tiff = Tiff.ClientOpen("g4", "r", stream, new KeepOpenTiffStream()))
                {
                    var strip = new byte[tiff.RawStripSize(0)];
                    tiff.ReadRawStrip(0, strip, 0, strip.Length);
                    return strip;
                }
            }
        }

        private sealed class KeepOpenTiffStream : TiffStream
        {
            public override void Close(object clientData)
            {
            }
        }
    }
}
