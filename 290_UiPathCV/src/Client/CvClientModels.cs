/*
 * Data types that pass between the CV client and its callers: the image payload, the detection
 * response and its rectangles, report requests, server settings, and enums for categories,
 * confidence, report kind and local server results. The image constructor stores every image as
 * PNG bytes in 24bpp RGB, along with its original size.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using UiPath.CV.Models;

namespace UiPath.CV.Client
{
    [DataContract]
    public class ImageData
    {
        /// <summary>
        /// ImageSize is read from the source before any conversion. An image in any other pixel
        /// format is redrawn at the same size onto a 24bpp RGB bitmap before PNG encoding, so the
        /// stored bytes always hold one pixel format.
        /// </summary>
        public ImageData(Image image)
        {
            ImageSize = image.Size;
            if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
            {
                using (var bmp = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (var gBmp = Graphics.FromImage(bmp))
                    {
                        gBmp.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                    using (var stream = new System.IO.MemoryStream())
                    {
                        bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        Image = stream.ToArray();
                        stream.Close();
                    }
                }
            }
            else
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    Image = stream.ToArray();

                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Leaves Image and ImageFile null and ImageSize empty.
        /// </summary>
        public ImageData()
        {
        }

        /// <summary>
        /// Only the path is set; Image stays null and ImageSize is 0x0, so ScrapeAsync, which reads
        /// Image, has no bytes to send.
        /// </summary>
        public ImageData(string imageFile)
        {
            ImageFile = imageFile;
        }

        [DataMember]
        public byte[] Image { get; set; }

        [DataMember]
        public string ImageFile { get; set; }

        [DataMember]
        public Size ImageSize { get; set; }
    }

    /// <summary>
    /// Each rectangle's CategoryType is one of the values in Labels. Error and LocalServerError are
    /// nullable, so null means no error was set.
    /// </summary>
    public class DetectControlsResponse
    {
        public RectanglePredictionData[] Rectangles { get; set; }

        public VisionCategoryType[] Labels { get; set; }

        public string ServerVersion { get; set; }

        public string Guid { get; set; }

        public HttpStatusCode? Error { get; set; }

        public CVLocalServerResultCode? LocalServerError { get; set; }

        public CvTableData[] Tables { get; set; }

        public UiPath.Core.ScrapeResult ScrapeResult { get; set; }
    }

    /// <summary>
    /// One detected control in client terms, built from a RectanglePrediction by converting its int
    /// fields to these enums.
    /// </summary>
    [DataContract]
    public class RectanglePredictionData
    {
        [DataMember]
        public VisionCategoryType CategoryType { get; set; }

        [DataMember]
        public float Score { get; set; }

        [DataMember]
        public Rectangle Rectangle { get; set; }

        [DataMember]
        public VisionConfidenceType ConfidenceType { get; set; }

        [DataMember]
        public CvFlagType Flag { get; set; }
    }

    public class ReportRequest
    {
        /// <summary>
        /// Copies the rectangle's position and size into read-only values.
        /// </summary>
        public class Box
        {
            public Box(Rectangle region)
            {
                X = region.X;
                Y = region.Y;
                Width = region.Width;
                Height = region.Height;
            }

            public int X { get; }

            public int Y { get; }

            public int Width { get; }

            public int Height { get; }
        }

        public ReportRequest.Box[] Boxes { get; set; }

        public string OcrEngine { get; set; }

        public string ModelVersion { get; set; }

        public string Guid { get; set; }

        public string AnchorType { get; set; }

        public string TargetType { get; set; }

        public double ScalingFactor { get; set; }

        public ReportType ReportType { get; set; }
    }

    public enum ReportType
    {
        Issue,
        Image,
    }

    /// <summary>
    /// The numbers are given explicitly, so the mapping stays fixed if members are reordered.
    /// </summary>
    public enum VisionCategoryType
    {
        Others = 0,
        CheckBox = 1,
        RadioButton = 2,
        Button = 3,
        InputBox = 4,
        CloseButton = 5,
        MaximizeButton = 6,
        Icon = 7,
        ArrowButton = 8,
        MinimizeButton = 9,
        Cell = 10,
    }

    /// <summary>
    /// DesignTime is the default ToControlsResponse uses when the scraper returns no mask.
    /// </summary>
    public enum VisionConfidenceType
    {
        Ignore = 0,
        Runtime = 1,
        DesignTime = 2,
    }

    public class ServerSettings
    {
        /// <summary>
        /// The argument order (server, apiKey, useLocalServer, serverVersion) differs from the
        /// order in which the fields are assigned, so named arguments help avoid mixing up the two
        /// strings.
        /// </summary>
        public ServerSettings(string server, string apiKey, bool useLocalServer, string serverVersion)
        {
            Server = server;
            ApiKey = apiKey;
            ServerVersion = serverVersion;
            UseLocalServer = useLocalServer;
        }

        public string Server { get; }

        public string ApiKey { get; }

        public bool UseLocalServer { get; }

        public string ServerVersion { get; }
    }

    public enum CVLocalServerResultCode
    {
        Success,
        ServiceNotAvailable,
        EngineError,
        OperationCancelled,
    }
}
