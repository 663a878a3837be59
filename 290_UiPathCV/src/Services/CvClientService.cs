/*
 * Sends a screenshot to a CV server, or to a local server, and turns the JSON reply into a
 * DetectControlsResponse of rectangles, labels, tables and OCR text. It also posts multipart
 * reports. A static cache keyed by server URL records which request form each server accepted.
 * When a server answers 400, the cache is downgraded and the request is resent with a simpler
 * input until a form is accepted or no simpler form remains. Every HTTP call goes through
 * PostAsync, which adds the license, version and proxy headers before handing the message to the
 * injected client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.CV.Client;
using UiPath.CV.Models;
using UiPath.Core;
using TextInfo = UiPath.Core.TextInfo;

namespace UiPath.CV.Services
{
    public class CvClientService : ICvClientService
    {
        internal const string HeaderVersion = "X-UIPATH-Version";
        internal const string HeaderGuid = "X-UIPATH-Guid";
        internal const string HeaderMetadata = "X-UIPATH-Metadata";
        private const string HeaderApiKey = "X-UIPATH-License";
        private const string HeaderProxyVersion = "X-UIPATH-ProxyVersion";
        private const string ReportEndpoint = "/v2/report";
        private const string ProxyVersion = "v2";
        /// <summary>
        /// Returned as the error code when sending throws HttpRequestException, so callers can tell
        /// an unreachable server from an HTTP error reply.
        /// </summary>
        private const HttpStatusCode OriginUnreachable = (HttpStatusCode)523;

        /// <summary>
        /// Static, so it is shared by all instances and outlives them. Detection code treats a null
        /// result from Get as a server it has not seen yet.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CvServerCapabilities> CachedServerCapabilities
            = new ConcurrentDictionary<string, CvServerCapabilities>();

        private readonly ICvClient _cvClient;

        public CvClientService() : this(new CvClient())
        {
        }

        /// <summary>
        /// Lets a different ICvClient be supplied in place of the default one.
        /// </summary>
        internal CvClientService(ICvClient cvClient)
        {
            _cvClient = cvClient;
        }

        /// <summary>
        /// Cancellation and other non-HTTP exceptions are traced and turn into a null return, so
        /// callers must handle null as well as Error codes.
        /// </summary>
        public async Task<DetectControlsResponse> DetectControlsAsync(ICvAnalysisRequest request, CancellationToken token)
        {
            HttpResponseMessage result;

            try
            {
                // The local path bypasses HTTP and the capability cache entirely.
                if (request.ServerSettings.UseLocalServer)
                {
                    if (!Helpers.VerifyEdgeServerInstalled())
                    {
                        return new DetectControlsResponse { LocalServerError = CVLocalServerResultCode.ServiceNotAvailable };
                    }

                    return await CVLocalServerHelper.ScrapeAsync(request, token);
                }

                result = await DetectControlsInternalAsync(request, token);

                // A null response carries no status, so it is reported as InternalServerError.
                if (result == null || !result.IsSuccessStatusCode || result.Content == null)
                {
                    return new DetectControlsResponse { Error = result?.StatusCode ?? HttpStatusCode.InternalServerError };
                }
            }
            catch (HttpRequestException ex)
            {
                ex.Trace();
                return new DetectControlsResponse { Error = OriginUnreachable };
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }

            // Parsing runs outside the try block, so malformed JSON or inconsistent arrays throw
            // to the caller rather than being traced.
            return await ToControlsResponse(result, request.ImageData.ImageSize);
        }

        /// <summary>
        /// Chooses one of three input forms from the cached capabilities of the server: full with
        /// all flags, reduced without the OCR, table-data and compute_cv flags, or basic with only
        /// the image.
        /// </summary>
        private async Task<HttpResponseMessage> DetectControlsInternalAsync(ICvAnalysisRequest request,
            CancellationToken token)
        {
            var serverCapabilities = CachedServerCapabilities.Get(request.ServerSettings.Server);

            InputRequest.BasicStringImageInput imageInput;
            var actualAnalysisType = request.AnalysisType;

            // An unknown server gets the full input. Here ExtractTableData needs both OCR and
            // Tables, and ComputeCv is set when any detection flag is present.
            if (serverCapabilities == null || !serverCapabilities.IsAnalysisUnsupported(CvAnalysisType.IncludeOCR))
            {
                imageInput = new InputRequest.StringImageInput
                {
                    B64 = Convert.ToBase64String(request.ImageData.Image),
                    DetectControls = request.AnalysisType.HasFlag(CvAnalysisType.Controls),
                    DetectCells = request.AnalysisType.HasFlag(CvAnalysisType.Cells),
                    DetectTables = request.AnalysisType.HasFlag(CvAnalysisType.Tables),
                    IncludeOCR = request.AnalysisType.HasFlag(CvAnalysisType.IncludeOCR),
                    ExtractTableData = request.AnalysisType.HasFlag(CvAnalysisType.IncludeOCR) && request.AnalysisType.HasFlag(CvAnalysisType.Tables),
                    ComputeCv = request.AnalysisType.HasFlag(CvAnalysisType.Controls) || request.AnalysisType.HasFlag(CvAnalysisType.Cells) || request.AnalysisType.HasFlag(CvAnalysisType.Tables)
                };
            }
            else if (!serverCapabilities.IsBasicServer())
            {
                // OCR is marked unsupported, and the reduced input leaves the three dropped flags
                // unset.
                serverCapabilities.AddNotSupportedCapability(CvAnalysisType.IncludeOCR);
                imageInput = new InputRequest.StringImageInput
                {
                    B64 = Convert.ToBase64String(request.ImageData.Image),
                    DetectControls = request.AnalysisType.HasFlag(CvAnalysisType.Controls),
                    DetectCells = request.AnalysisType.HasFlag(CvAnalysisType.Cells),
                    DetectTables = request.AnalysisType.HasFlag(CvAnalysisType.Tables),
                };
            }
            else
            {
                // With None recorded as the analysis type, a success on a basic server adds no
                // analysis capability.
                actualAnalysisType = CvAnalysisType.None;
                imageInput = new InputRequest.BasicStringImageInput
                {
                    B64 = Convert.ToBase64String(request.ImageData.Image),
                };
            }

            var response = await RunAsync(request, imageInput, token);

            // ShouldRetryWithSimplifiedInput rewrites the cache before the recursive call reads it
            // again, which is how each retry picks a simpler form. Recursion stops once a reply is
            // not 400 or the cached entry reports a basic server.
            if (response?.StatusCode ==  HttpStatusCode.BadRequest
                && ShouldRetryWithSimplifiedInput(request))
            {
                return await DetectControlsInternalAsync(request, token);
            }

            if (response?.IsSuccessStatusCode == true)
            {
                // GetOrAdd keeps any entry another thread stored meanwhile, and the capability is
                // then added to whichever entry won.
                if (serverCapabilities == null) {
                    serverCapabilities = CachedServerCapabilities.GetOrAdd(request.ServerSettings.Server,
                        new CvServerCapabilities(actualAnalysisType));
                }

                serverCapabilities.AddCapability(actualAnalysisType);
            }

            return response;
        }

        /// <summary>
        /// Decides on another attempt and, as a side effect, changes the cache. The first 400 from
        /// an unknown server seeds an entry with All. A later 400 replaces the cache with a single
        /// entry of None that marks IncludeOCR unsupported.
        /// </summary>
        private bool ShouldRetryWithSimplifiedInput(ICvAnalysisRequest request)
        {
            var serverCapabilities = CachedServerCapabilities.Get(request.ServerSettings.Server);

            if (serverCapabilities != null && serverCapabilities.IsBasicServer())
            {
                return false;
            }

            if (serverCapabilities == null)
            {
                // If another thread added an entry first, TryAdd leaves it in place, and a retry
                // is still requested.
                CachedServerCapabilities.TryAdd(request.ServerSettings.Server,
                    new CvServerCapabilities(CvAnalysisType.All));
                return true;
            }

            // Clear drops the cached entries of every server, not only this one.
            CachedServerCapabilities.Clear();

            CachedServerCapabilities.TryAdd(request.ServerSettings.Server,
                new CvServerCapabilities(CvAnalysisType.None, CvAnalysisType.IncludeOCR));

            return true;
        }

        /// <summary>
        /// File and network exceptions are not caught here, so they reach the caller. Only a
        /// non-null success response yields true.
        /// </summary>
        public async Task<bool> ReportAsync(string imageFilePath, ReportRequest request, ServerSettings server, CancellationToken token)
        {
            var response = await ReportAsyncInternal(imageFilePath, request, server, token);
            return response != null && response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Wraps the input in a single-instance envelope named annotate_image. The image size in
        /// megapixels goes in a Base64 JSON header. A null endpoint posts to the server address
        /// itself.
        /// </summary>
        private async Task<HttpResponseMessage> RunAsync(ICvAnalysisRequest request, InputRequest.BasicStringImageInput input, CancellationToken token)
        {
            var content = new StringContent(ToJson(new InputRequest
            {
                SignatureName = "annotate_image",
                Instances = new List<InputRequest.InputInstance> { new InputRequest.InputInstance { Inputs = input } }
            }), Encoding.UTF8, "application/json");

            var imageMetadataObj = new ImageMetadata(request.ImageData);

            var headerMetadata = new Header(HeaderMetadata, ToBase64(ToJson(imageMetadataObj)));
            return await PostAsync(content, request.ServerSettings, new[] { headerMetadata }, null, token);
        }

        /// <summary>
        /// Builds a multipart body with a JSON "request" part and an optional "image" part. The
        /// awaits sit inside the using blocks, so the file stays open until the send completes.
        /// </summary>
        private async Task<HttpResponseMessage> ReportAsyncInternal(string imageFilePath, ReportRequest request, ServerSettings server, CancellationToken token)
        {
            var stringContent = new StringContent(ToJson(request), Encoding.UTF8, "application/json");

            using (var multiPart = new MultipartFormDataContent())
            {
                multiPart.Add(stringContent, "request");

                // A blank path sends the report without any image part.
                if (string.IsNullOrWhiteSpace(imageFilePath))
                {
                    return await PostAsync(multiPart, server, null, ReportEndpoint, token);
                }

                using (var fileStream = new FileStream(imageFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var streamContent = new StreamContent(fileStream))
                {
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    // The part is always named image.png, whatever the file holds.
                    multiPart.Add(streamContent, "image", "image.png");
                    return await PostAsync(multiPart, server, null, ReportEndpoint, token);
                }
            }
        }

        /// <summary>
        /// The URL is the server string followed by the endpoint, trimmed, and a null endpoint adds
        /// nothing. The license and version headers are added only when they are non-blank, and the
        /// proxy version is always sent. Send exceptions are traced and rethrown so that callers'
        /// catch clauses still see them.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync(HttpContent content, ServerSettings server, IEnumerable<Header> headers, string endpoint, CancellationToken token)
        {
            var builder = new UriBuilder((server.Server + endpoint).Trim());
            var message = new HttpRequestMessage(HttpMethod.Post, builder.Uri) { Content = content };

            if (!string.IsNullOrWhiteSpace(server.ApiKey))
            {
                message.Headers.Add(HeaderApiKey, server.ApiKey?.Trim());
            }

            if (!string.IsNullOrWhiteSpace(server.ServerVersion))
            {
                message.Headers.Add(HeaderVersion, server.ServerVersion);
            }

            message.Headers.Add(HeaderProxyVersion, ProxyVersion);

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    message.Headers.Add(header.Name, header.Value);
                }
            }

            try
            {
                return await _cvClient.SendAsync(message, token);
            }
            catch (Exception ex)
            {
                ex.Trace();
                throw;
            }
        }

        /// <summary>
        /// Class indices come from the first prediction's label list. The boxes of every prediction
        /// build up into a single list that is thinned with NMS at 0.5, and tables and OCR text are
        /// filled in independently.
        /// </summary>
        private static async Task<DetectControlsResponse> ToControlsResponse(HttpResponseMessage result, Size imageSize)
        {
            var output = await result.Content.ReadAsStringAsync();
            var modelResponse = Json.Deserialize<ModelResult>(output, true);

            var detectionResponse = new DetectControlsResponse();

            if (modelResponse.Predictions?.Any() == true) {
                var classNameToIndex = new Dictionary<string, int>();

                var idx = 0;

                // Empty labels are skipped and repeats keep their first index. For example, ["",
                // "button", "text", "button"] maps button to 0 and text to 1.
                foreach (var t in modelResponse.Predictions[0].Labels)
                {
                    if (string.IsNullOrEmpty(t))
                    {
                        continue;
                    }
                    if (!classNameToIndex.ContainsKey(t))
                    {
                        classNameToIndex.Add(t, idx++);
                    }
                }

                var rectangles = new List<RectanglePrediction>();

                // The rectangles list carries over between predictions, so Labels and Rectangles
                // are overwritten on each pass and the last pass covers all boxes.
                foreach (var prediction in modelResponse.Predictions)
                {
                    var rawValues =
                        CvResponseConverters.ConvertBoxesTensorToXYWH(prediction.DetectionBoxes, imageSize);

                    // When flags are absent or shorter than the box list, Flag falls back to 0.
                    var flagCount = prediction.Flags?.Count ?? 0;

                    for (var i = 0; i < prediction.DetectionBoxes.Count; i++)
                    {
                        // The float class id indexes this prediction's Labels, and the name must
                        // already be in the first prediction's map.
                        var classIndex = prediction.Labels[Convert.ToInt32(prediction.DetectionClasses[i])];
                        // Boxes whose label is empty are dropped.
                        if (string.IsNullOrEmpty(classIndex))
                        {
                            continue;
                        }
                        var box = new RectanglePrediction
                        {
                            Rect = new Rectangle(rawValues[i, 0], rawValues[i, 1], rawValues[i, 2], rawValues[i, 3]),
                            ClassIndex = classIndex != null ? classNameToIndex[classIndex] : 0,
                            Score = prediction.DetectionScores[i],
                            ConfidenceType = prediction.DetectionMask?[i] ?? 2,
                            Flag = i < flagCount ? prediction.Flags[i] : 0
                        };

                        rectangles.Add(box);
                    }

                    rectangles = RectanglePrediction.ApplyNms(rectangles, 0.5f);

                    // Ordering by index makes each array position equal the class index, so
                    // Labels[ClassIndex] below maps every box back to its category.
                    detectionResponse.Labels = classNameToIndex
                        .OrderBy(item => item.Value)
                        .Select(item => CvResponseConverters.ToVisionCategoryType(item.Key))
                        .ToArray();

                    detectionResponse.Rectangles = rectangles.Select(item => new RectanglePredictionData()
                    {
                        Rectangle = item.Rect,
                        Score = item.Score,
                        ConfidenceType = CvResponseConverters.ToConfidenceType(item.ConfidenceType),
                        CategoryType = detectionResponse.Labels[item.ClassIndex],
                        Flag = (CvFlagType)item.Flag
                    }).ToArray();
                }

                var tables = new List<CvTableData>();

                foreach (var prediction in modelResponse.Predictions)
                {
                    if (prediction.Tables == null || !prediction.Tables.Any())
                    {
                        continue;
                    }

                    // Table data is attached only when it pairs one-to-one with the tables,
                    // otherwise the tables are added without cell data.
                    if (prediction.TablesData != null && prediction.Tables.Count == prediction.TablesData.Count)
                    {
                        tables.AddRange(
                            prediction.Tables.Select(
                                (t, i) => CvResponseConverters.ModelTableToCvTable(t, prediction.TablesData[i])
                            )
                        );
                    }
                    else
                    {
                        tables.AddRange(
                            prediction.Tables.Select(
                                t => CvResponseConverters.ModelTableToCvTable(t)
                            )
                        );
                    }
                }

                detectionResponse.Tables = tables.ToArray();
            }

            if (modelResponse.Responses?.Any() == true)
            {
                // Only the first response is read. Its first annotation supplies the whole text,
                // and the remaining annotations become individual TextInfo entries.
                var entities = modelResponse.Responses.ElementAt(0).TextAnnotations;

                if (entities != null && entities.Any())
                {
                    detectionResponse.ScrapeResult =
                        new ScrapeResult(MapAnnotation(entities.ElementAt(0)).Text,
                            ExtractOCR(entities.Skip(1).ToList()));
                }
            }

            // set cv server version
            if (result.Headers.TryGetValues(HeaderVersion, out var versionValue))
            {
                // If the header appears more than once, the first value is kept.
                detectionResponse.ServerVersion = versionValue.FirstOrDefault();
            }

            if (result.Headers.TryGetValues(HeaderGuid, out var guidValue))
            {
                detectionResponse.Guid = guidValue.FirstOrDefault();
            }

            return detectionResponse;
        }

        private static TextInfo[] ExtractOCR(List<EntityAnnotation> annotations)
        {
            return annotations.Select(MapAnnotation).ToArray();
        }

        internal static string ToJson(object data)
        {
            return Json.Serialize(data, true, false);
        }

        internal static TextInfo MapAnnotation(EntityAnnotation textEntity)
        {
            return new TextInfo(textEntity.Description, textEntity.ToRectangle());
        }

        /// <summary>
        /// Either list may be missing. Predictions drive controls and tables, and Responses drive
        /// the OCR text.
        /// </summary>
        internal class ModelResult
        {
            [JsonProperty("predictions")]
            public List<Prediction> Predictions { get; set; }

            [JsonProperty("responses")]
            public List<AnnotateImageResponse> Responses { get; set; }

            public class Prediction
            {
                /// <summary>
                /// With no JsonProperty attribute, Newtonsoft binds this by name without regard to
                /// case, so "labels" matches.
                /// </summary>
                public List<string> Labels { get; set; }

                /// <summary>
                /// These are class ids stored as floats and converted to int for indexing into
                /// Labels.
                /// </summary>
                [JsonProperty("detection_classes")]
                public List<float> DetectionClasses { get; set; }

                [JsonProperty("num_detections")]
                public float NumDetections { get; set; }

                [JsonProperty("detection_boxes")]
                public List<List<float>> DetectionBoxes { get; set; }

                [JsonProperty("detection_scores")]
                public List<float> DetectionScores { get; set; }

                /// <summary>
                /// Per-box confidence codes: 1 means Runtime, 2 means DesignTime, and anything else
                /// means Ignore.
                /// </summary>
                [JsonProperty("detection_mask")]
                public List<int> DetectionMask { get; set; }

                /// <summary>
                /// Each table is a list of int lists, and only the first two lists are passed to
                /// CvTableData.
                /// </summary>
                [JsonProperty("tables")]
                public List<List<List<int>>> Tables { get; set; }

                [JsonProperty("tables_data")]
                public List<List<List<string>>> TablesData { get; set; }

                [JsonProperty("flags")]
                public List<int> Flags { get; set; }
            }
        }

        /// <summary>
        /// The request envelope serialized by RunAsync. Instances carries no attribute, so it
        /// serializes under its property name.
        /// </summary>
        internal class InputRequest
        {
            [JsonProperty("signature_name")]
            public string SignatureName { get; set; }

            public List<InputInstance> Instances { get; set; }

            /// <summary>
            /// Inputs is declared with the base type, yet Newtonsoft serializes the runtime object,
            /// so these flags are sent when a StringImageInput is used.
            /// </summary>
            public class StringImageInput : BasicStringImageInput
            {
                [JsonProperty("detect_controls")]
                public bool DetectControls { get; set; }

                [JsonProperty("detect_cells")]
                public bool DetectCells { get; set; }
                
                [JsonProperty("detect_tables")]
                public bool DetectTables { get; set; }

                /// <summary>
                /// The property name differs from the wire name compute_ocr.
                /// </summary>
                [JsonProperty("compute_ocr")]
                public bool IncludeOCR { get; set; }

                [JsonProperty("extract_table_data")]
                public bool ExtractTableData { get; set; }

                [JsonProperty("compute_cv")]
                public bool ComputeCv { get; set; }
            }

            public class BasicStringImageInput
            {
                [JsonProperty("b64")]
                public string B64 { get; set; }
            }

            internal class InputInstance
            {
                public BasicStringImageInput Inputs { get; set; }
            }
        }

        /// <summary>
        /// Sends the image size as a megapixel string in the metadata header.
        /// </summary>
        internal class ImageMetadata
        {
            public ImageMetadata(ImageData imageData)
            {
                SetMp(imageData.ImageSize);
            }

            public string Mp { get; set; }

            private void SetMp(Size size)
            {
                var rowCount = size.Width * size.Height;
                // For example, 1920x1080 is 2,073,600 pixels, which gives 2.07. A 10x10 image
                // rounds to 0 and is raised to the 0.01 floor.
                var megapixels = Math.Max(Math.Round(Convert.ToDouble(rowCount) / 1000000, 2, MidpointRounding.AwayFromZero), 0.01);
                // The invariant culture keeps the decimal point a dot whatever the machine locale.
                Mp = megapixels.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A name and value pair that PostAsync adds to the request headers.
        /// </summary>
        private class Header
        {
            public Header(string name, string value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }
            public string Value { get; }
        }

        /// <summary>
        /// The JSON is encoded as UTF-8 and then Base64 so that it can travel as a single header
        /// value.
        /// </summary>
        private static string ToBase64(string value)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(plainTextBytes);
        }
    }
}
