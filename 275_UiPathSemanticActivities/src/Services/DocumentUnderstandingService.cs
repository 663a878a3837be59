/*
 * Sends page images to a document-understanding endpoint and turns the JSON reply into a Schema.
 * GetSchemaAsync delegates to GetSchemaAsyncInternal, which fetches the pages from the
 * indicated-data service, picks a custom model from user settings, posts the pages and passes the
 * body to GetSchema. GetSchema deserializes the body and builds elements from simple fields and
 * tables from table fields, naming both through GetFieldMapping. Two HTTP clients are cached
 * lazily on the instance: one for custom models and one from the builder for the default endpoint.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using DocumentUnderstandingModel = UiPath.DocumentUnderstanding.ML.DataModels;
using DocumentUnderstandingConverters = UiPath.DocumentUnderstanding.ML.Converters;

namespace UiPath.Semantic.Activities.Services
{
    internal class DocumentUnderstandingService : IDocumentUnderstandingService
    {
        #region Constructors
        public DocumentUnderstandingService(IHttpClientBuilder clientBuilder, IIndicatedDataService indicatedDataService, IUserSettingsProvider userSettingsProvider)
        {
            _httpClientBuilder = clientBuilder;
            _indicatedDataService = indicatedDataService;
            _userSettingsProvider = userSettingsProvider;
        }
        #endregion

        #region Public methods
        public Task<Schema> GetSchemaAsync(DocumentUnderstandingRequest duRequest, CancellationToken token)
        {
            return GetSchemaAsyncInternal(duRequest, token);
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// A null or whitespace body yields null rather than an empty schema; field names depend on
        /// type.DetectionType through GetFieldMapping.
        /// </summary>
        internal static Schema GetSchema(DetectionTypeData type, string responseContent)
        {
            if (string.IsNullOrWhiteSpace(responseContent))
            {
                return null;
            }

            var response = JsonConvert.DeserializeObject<DocumentUnderstandingModel.Response>(responseContent, new DocumentUnderstandingConverters.FieldsConverter());
            var elements = GetElementsFromPlainFields(response, type.DetectionType).ToArray();
            var tables = GetSchemaElementTablesFromTableFields(response, type.DetectionType).ToList();
            return new Schema(type, elements, tables, null);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// No page images ends the method with null before any HTTP traffic. Otherwise the status
        /// is checked before the body is read and parsed.
        /// </summary>
        private async Task<Schema> GetSchemaAsyncInternal(DocumentUnderstandingRequest duRequest, CancellationToken token)
        {
            var pagesAsBase64 = await _indicatedDataService.GetImagesAsync(duRequest, token);
            if (pagesAsBase64 == null)
            {
                return null;
            }

            // Any null along the settings chain, or no model whose Id matches
            // CustomModelIdentifier, leaves duModel null, which selects the default client and the
            // "processDU" URL.
            var duModel = _userSettingsProvider?.UserSettings?.DUModels?.FirstOrDefault(m => m.Id == duRequest.Type.CustomModelIdentifier);
            var httpClient = GetHttpClient(duModel);
            var request = GetHttpRequest(duRequest, pagesAsBase64, duModel);
            var response = await httpClient.SendAsync(request, token);
            response.EnsureSuccessStatusCode(duRequest.Type.DetectionType);
            var responseContent = await response.Content.ReadAsStringAsync();
            return GetSchema(duRequest.Type, responseContent);
        }

        /// <summary>
        /// One custom client is created on first use and shared by every custom model, since each
        /// request carries its model's own URL and key.
        /// </summary>
        private IHttpClient GetHttpClient(DUModel duModel)
        {
            if (duModel != null)
            {
                if (_httpClientCustom == null)
                {
                    _httpClientCustom = new HttpClientWrapper(HttpClientUtils.CreateHttpClient());
                }

                return _httpClientCustom;
            }

            return _httpClientDefault ??= _httpClientBuilder.Create("DocumentUnderstandingService");
        }

        /// <summary>
        /// Runs lazily; GetSchema forces it with ToArray. A simple field is kept only if it has
        /// exactly one detection with at least one box; fields with zero or several detections are
        /// dropped, not merged.
        /// </summary>
        private static IEnumerable<SchemaElement> GetElementsFromPlainFields(DocumentUnderstandingModel.Response response, Enums.DetectionType type)
        {
            foreach (var kvp in response.Fields.SimpleFields)
            {
                var detections = kvp.Value;
                if (detections == null || detections.Length == 0 || detections.Length > 1)
                {
                    continue;
                }

                var detection = detections[0];
                if (detection.Boxes == null || detection.Boxes.Count == 0)
                {
                    continue;
                }

                yield return new SchemaElement(GetFieldMapping(type, kvp.Key))
                {
                    Value = detection.Value,
                    Bounds = ToArea(detection.Boxes),
                    PageIndex = detection.Page,
                };
            }
        }

        /// <summary>
        /// Each table field becomes a SchemaElementTable named "Table", with one row per item and
        /// one cell per item field. Cells without boxes are skipped, rows left without cells are
        /// dropped, and tables left without rows are dropped.
        /// </summary>
        private static IEnumerable<SchemaElementTable> GetSchemaElementTablesFromTableFields(DocumentUnderstandingModel.Response response, Enums.DetectionType type)
        {
            var tables = new List<SchemaElementTable>();
            foreach (var tableData in response.Fields.TableFields)
            {
                var rows = new List<SchemaElementRow>();
                foreach (var item in tableData.Value)
                {
                    var cells = new List<SchemaElementCell>();
                    foreach (var kvp in item.Fields)
                    {
                        var cellData = kvp.Value;
                        if (cellData.Boxes == null || cellData.Boxes.Length == 0)
                        {
                            continue;
                        }

                        cells.Add(new SchemaElementCell(GetFieldMapping(type, kvp.Key))
                        {
                            Value = cellData.Value,
                            Bounds = ToArea(cellData.Boxes),
                            PageIndex = cellData.Page,
                        });
                    }

                    if (cells.Any())
                    {
                        rows.Add(new SchemaElementRow(cells));
                    }
                }

                if (rows.Any())
                {
                    var t = new SchemaElementTable("Table", null);
                    t.AddRows(rows);
                    tables.Add(t);
                }
            }

            return tables;
        }

        /// <summary>
        /// Folds UnionWith over the boxes' individual bounds, starting from the first; an empty or
        /// null list gives Rectangle.Empty.
        /// </summary>
        private static System.Drawing.Rectangle ToArea(IReadOnlyList<DocumentUnderstandingModel.Box> boxes)
        {
            if (boxes == null || boxes.Count == 0)
            {
                return System.Drawing.Rectangle.Empty;
            }

            var result = ToArea(boxes[0]);
            for (var i = 1; i < boxes.Count; i++)
            {
                result = result.UnionWith(ToArea(boxes[i]));
            }

            return result;
        }

        /// <summary>
        /// Takes the axis-aligned bounds of a four-vertex polygon; any other vertex count, or a
        /// missing polygon, gives Rectangle.Empty. Vertices (10.7,20), (50.2,20), (50.2,40.9) and
        /// (10.7,40.9) cast to left 10, top 20, right 50 and bottom 40, which is a 40 by 20
        /// rectangle.
        /// </summary>
        private static System.Drawing.Rectangle ToArea(DocumentUnderstandingModel.Box box)
        {
            if (box.BoundingPoly?.Vertices?.Count != 4)
            {
                return System.Drawing.Rectangle.Empty;
            }

            var left = (int)box.BoundingPoly.Vertices.Min(v => v.X);
            var top = (int)box.BoundingPoly.Vertices.Min(v => v.Y);
            var right = (int)box.BoundingPoly.Vertices.Max(v => v.X);
            var bottom = (int)box.BoundingPoly.Vertices.Max(v => v.Y);
            return System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// The body is JSON with version "1.2" and one base64 entry per page. The megapixels of all
        /// pages are summed into a header beside the detection type. The license header is added
        /// only for a custom model.
        /// </summary>
        private static HttpRequestMessage GetHttpRequest(DocumentUnderstandingRequest duRequest, ImageInfo[] pagesAsBase64, DUModel duModel)
        {
            var duModelFormat = new
            {
                version = "1.2",
                pages = pagesAsBase64.Select(p => new
                {
                    base64 = p.Base64
                }).ToArray()
            };

            var url = duModel != null ? duModel.Url : "processDU";
            var request = HttpRequest.CreatePostJson(duModelFormat, url);
            var megapixels = pagesAsBase64.Sum(p => p.Size.GetMegapixelsAsDouble());
            request.Headers.Add("X-UIPATH-API-VERSION", "1.2");
            request.Headers.AddDetectionType(duRequest.Type.DetectionType.ToDUType()).AddMegapixels(megapixels);
            if (duModel != null)
            {
                request.Headers.Add("X-UIPATH-License", duModel.ApiKey);
            }

            return request;
        }
        #endregion

        /// <summary>
        /// Lower-cases the key to match Mapping, so "Invoice-No" becomes "Invoice number". Null or
        /// whitespace keys are returned as is, which keeps null out of the dictionary lookup.
        /// </summary>
        internal static string GetFieldMapping(Enums.DetectionType type, string field) => string.IsNullOrWhiteSpace(field) ? field : DocumentUnderstandingFieldMapping.GetFriendly(type, field.ToLower());

        #region Members
        private readonly IHttpClientBuilder _httpClientBuilder;
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private IHttpClient _httpClientCustom;
        private IHttpClient _httpClientDefault;
        #endregion
    }
}
