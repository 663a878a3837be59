/*
 * Holds the data types exchanged with the local server: an input request with image bytes and
 * detection flags, a split request that cuts that image into numbered parts, and results carrying
 * model predictions and OCR annotations mapped to snake_case or camelCase JSON names through
 * Newtonsoft attributes. The usual order is to fill a request with PrepareForTransmission, build a
 * split request from it, then call PopulateInput once per part in ascending order. Each call
 * advances the split request's private byte offset. CVAndOCRResult adds OCR responses to the
 * predictions of CVResult.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.CVLocalServer.Core
{
    public class CVAndOCRResult: CVResult
    {
        public CVAndOCRResult()
        {
        }

        /// <summary>
        /// Wraps exactly one prediction, through the base constructor, and one OCR response, each
        /// in a new single-item list.
        /// </summary>
        public CVAndOCRResult(CVLocalServerModelResult.Prediction prediction, LocalAnnotateImageResponse response) : base(prediction)
        {
            Responses = new List<LocalAnnotateImageResponse> { response };
        }

        public List<LocalAnnotateImageResponse> Responses { get; set; }

    }

    public class CVLocalServerInputRequest
    {
        public byte[] ImageData { get; set; }
        public long ImageDataLength { get; set; }
        public bool DetectControls { get; set; }
        public bool DetectCells { get; set; }
        public bool DetectTables { get; set; }
        public bool DetectEdgeTables { get; set; }
        public bool DetectOCR { get; set; }
        public bool DetectRelations { get; set; }

        /// <summary>
        /// Keeps ImageDataLength in step with the array; the split request's constructor reads that
        /// length rather than the array. A null argument throws at info.Length after ImageData has
        /// already been set to null.
        /// </summary>
        public void PrepareForTransmission(byte[] info)
        {
            ImageData = info;
            ImageDataLength = info.Length;
        }

    }

    /// <summary>
    /// Carries one slice of an image together with the same detection flags; every slice built from
    /// one request shares the Guid assigned in the constructor.
    /// </summary>
    public class CVLocalServerInputSplitRequest
    {
        public byte[] ImageDataSplit { get; set; }
        public int Part { get; set; }
        public int NumberOfSplits { get; set; }
        public long FullImageDataLenth { get; set; }
        public bool DetectControls { get; set; }
        public bool DetectCells { get; set; }
        public bool DetectTables { get; set; }
        public bool DetectEdgeTables { get; set; }
        public bool DetectOCR { get; set; }
        public bool DetectRelations { get; set; }
        /// <summary>
        /// Offset into the full image where the next slice starts; only PopulateInput advances it.
        /// </summary>
        private int _bytesCopied;
        public System.Guid Id { get; set; }

        public CVLocalServerInputSplitRequest()
        {

        }

        /// <summary>
        /// Copies the length and flags but not the bytes, which PopulateInput reads from the
        /// request again. numberOfSplits must be positive, because integer division by zero in
        /// PopulateInput throws DivideByZeroException.
        /// </summary>
        public CVLocalServerInputSplitRequest(CVLocalServerInputRequest request, int numberOfSplits)
        {
            _bytesCopied = 0;
            FullImageDataLenth = request.ImageDataLength;
            DetectCells = request.DetectCells;
            DetectControls = request.DetectControls;
            DetectTables = request.DetectTables;
            DetectEdgeTables = request.DetectEdgeTables;
            DetectOCR = request.DetectOCR;
            DetectRelations = request.DetectRelations;
            Id = System.Guid.NewGuid();
            Part = 0;
            NumberOfSplits = numberOfSplits;
        }

        public void PopulateInput(CVLocalServerInputRequest request)
        {
            // Every part but the last gets floor(length / splits) bytes; for example 10 bytes in 3
            // splits gives a size of 3.
            var size = (int)(FullImageDataLenth / NumberOfSplits);
            // The last part takes everything left, so the remainder of the division is kept: with
            // 10 bytes and 3 splits, parts 0 and 1 get 3 bytes and part 2 gets 4.
            if(Part == NumberOfSplits - 1)
            {
                ImageDataSplit = request.ImageData.Skip(_bytesCopied).ToArray();
            }
            else
            {
                ImageDataSplit = request.ImageData.Skip(_bytesCopied).Take(size).ToArray();
            }
            // The offset advances by size even on the last part, and Part counts calls, so the
            // slice chosen depends only on how many calls came before.
            _bytesCopied += size;
            Part++;
        }
    }

    public class CVResult
    {
        public CVResult()
        {

        }

        /// <summary>
        /// Wraps one prediction in a new single-item list.
        /// </summary>
        public CVResult(CVLocalServerModelResult.Prediction prediction)
        {
            Predictions = new List<CVLocalServerModelResult.Prediction> { prediction };
        }

        public List<CVLocalServerModelResult.Prediction> Predictions { get; set; }
        /// <summary>
        /// Defaults to None, the first enum member, unless it is set.
        /// </summary>
        public LocalServerError Error { get; set; }

        public int MaxOCR { get; set; }
    }

    public class CVLocalServerModelResult
    {
        [JsonProperty("predictions")]
        public List<Prediction> Predictions { get; set; }

        /// <summary>
        /// Each property maps to a snake_case JSON key. Labels has no attribute, so Newtonsoft
        /// matches it by property name, ignoring case, when deserializing.
        /// </summary>
        public class Prediction
        {
            public List<string> Labels { get; set; }
            [JsonProperty("detection_classes")]
            public List<float> DetectionClasses { get; set; }
            [JsonProperty("num_detections")]
            public float NumDetections { get; set; }
            [JsonProperty("detection_boxes")]
            public List<List<float>> DetectionBoxes { get; set; }
            [JsonProperty("detection_scores")]
            public List<float> DetectionScores { get; set; }
            [JsonProperty("detection_mask")]
            public List<int> DetectionMask { get; set; }
            [JsonProperty("tables")]
            public List<List<List<int>>> Tables { get; set; }
            [JsonProperty("tables_data")]
            public List<List<List<string>>> TablesData { get; set; }
            [JsonProperty("flags")]
            public List<int> Flags { get; set; }
        }
    }

    public class Vertex
    {
        public Vertex()
        {

        }

        public Vertex(float x, float y)
        {
            X = x;
            Y = y;
        }

        [JsonProperty("x")]
        public float X { get; set; }
        [JsonProperty("y")]
        public float Y { get; set; }
    }
    public class Status
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class BoundingPoly
    {
        [JsonProperty("vertices")]
        public List<Vertex> Vertices { get; set; }
    }

    public class LocalEntityAnnotation
    {
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("score")]
        public float Score { get; set; }

        [JsonProperty("boundingPoly")]
        public BoundingPoly BoundingPoly { get; set; }

        /// <summary>
        /// Returns the axis-aligned box around all polygon vertices. Each coordinate is cast to
        /// int, truncating toward zero, before the min and max are taken. Example: vertices
        /// (1.7,2), (5.2,2), (5.2,8.9) give left 1, top 2, right 5 and bottom 8, a 4 by 6
        /// rectangle. An empty vertex list makes Min throw InvalidOperationException.
        /// </summary>
        public System.Drawing.Rectangle ToRectangle()
        {
            var vertices = BoundingPoly.Vertices;
            var l = vertices.Min(v => (int)v.X);
            var t = vertices.Min(v => (int)v.Y);
            var r = vertices.Max(v => (int)v.X);
            var b = vertices.Max(v => (int)v.Y);
            return Rectangle.FromLTRB(l, t, r, b);
        }
    }

    public class LocalAnnotateImageResponse
    {
        [JsonProperty("error")]
        public Status Error { get; set; }
        [JsonProperty("textAnnotations")]
        public List<LocalEntityAnnotation> TextAnnotations { get; set; }
        [JsonProperty("relations")]
        public List<Relation> Relations { get; set; }
    }

    public class Relation
    {
        [JsonProperty("isTargetOcr")]
        public bool IsTargetOcr { get; set; }
        [JsonProperty("pair")]
        public List<int> Pair { get; set; }
    }
}
