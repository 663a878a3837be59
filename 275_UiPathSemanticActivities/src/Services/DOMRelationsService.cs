/*
 * Asks a remote "domRelations" endpoint which UI elements anchor which others, and groups the
 * answers per target element. GetRelationsAsync flattens the elements to an array, and
 * GetHttpRequest sends them as parallel arrays in that same order. The reply refers back to
 * elements by their position in that array. Any failure is traced and reported to telemetry, and
 * the caller receives an empty sequence instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMRelationsService : IDOMRelationsService
{
    private readonly IHttpClient _httpClient;
    private readonly ITelemetryService _telemetryService;

    public DOMRelationsService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
    {
        _httpClient = clientBuilder.Create("domRelations");
        _telemetryService = telemetryService;
    }

    /// <summary>
    /// Runs on the thread pool. The token cancels the HTTP call and is also checked after the body
    /// is read, where cancellation yields an empty result instead of a throw.
    /// </summary>
    public Task<IEnumerable<DOMRelation>> GetRelationsAsync(IEnumerable<DOMRawUiNodeElement> elements, CancellationToken token) => Task.Run(async () =>
    {
        try
        {
            var elementsArr = elements.ToArray();
            var request = GetHttpRequest(elementsArr);
            var responseMessage = await _httpClient.SendAsync(request, token);
            responseMessage.EnsureSuccessStatusCode();
            var responseJson = await responseMessage.Content.ReadAsStringAsync();

            if (token.IsCancellationRequested)
                return Enumerable.Empty<DOMRelation>();

            var response = JsonConvert.DeserializeObject<Response>(responseJson);
            if (response == null)
                return Enumerable.Empty<DOMRelation>();

            // Keyed by array index of the target, so all anchors of one target collect in one
            // DOMRelation. Each relation is an [anchor, target] index pair, and Scores is parallel
            // to Relations by position. For example, relations [[0,2],[1,2]] with scores [0.9,0.4]
            // give one entry whose Target is elementsArr[2], with anchors elementsArr[0] at 0.9
            // and elementsArr[1] at 0.4.
            var relationsTable = new Dictionary<int, DOMRelation>();
            for (var i = 0; i < response.Relations.Length; ++i)
            {
                var relation = response.Relations[i];
                var targetId = relation[1];
                if (!relationsTable.TryGetValue(targetId, out var table))
                    relationsTable[targetId] = table = new DOMRelation { Target = elementsArr[targetId] };

                table.AddAnchor(elementsArr[relation[0]], response.Scores[i]);
            }
            return relationsTable.Values;
        }
        catch (Exception e)
        {
            e.Trace(TraceEventType.Error);
            await _telemetryService.SendExceptionAsync(e);
            return Enumerable.Empty<DOMRelation>();
        }
    }, token);

    /// <summary>
    /// Every array holds one value per element in the caller's order, so position i in each array
    /// describes the same element, and the reply's indices map back to it.
    /// </summary>
    private static HttpRequestMessage GetHttpRequest(IReadOnlyCollection<DOMRawUiNodeElement> elements)
    {
        var body = new
        {
            data = new
            {
                bboxes = elements.Select(GetElementBoundingBox).ToArray(),
                types = elements.Select(GetElementTypeAsString).ToArray(),
                descriptions = elements.Select(GetElementDescription).ToArray(),
                ids = elements.Select(e => e.Id).ToArray(),
                parentIds = elements.Select(e => e.ParentId).ToArray(),
            }
        }.ToJson();
        var request = HttpRequest.CreatePostJson(body, "domRelations");
        return request;
    }

    private static int[] GetElementBoundingBox(DOMRawUiNodeElement element)
        => [element.Area.Left, element.Area.Top, element.Area.Right, element.Area.Bottom];

    /// <summary>
    /// Radio buttons are reported as checkboxes, and the enum name is lowercased, so CheckBox
    /// becomes "checkbox".
    /// </summary>
    private static string GetElementTypeAsString(DOMRawUiNodeElement element)
    {
        var type = (element.ElementType == UIElementType.RadioButton ? UIElementType.CheckBox : element.ElementType).ToString();
        return type.ToLowerInvariant();
    }

    /// <summary>
    /// Labels send their text. Other elements send their DOM placeholder when it is not blank, and
    /// an empty string otherwise.
    /// </summary>
    private static string GetElementDescription(DOMRawUiNodeElement element)
    {
        if (element.ElementType == UIElementType.Label)
        {
            return element.Text;
        }

        if (!string.IsNullOrWhiteSpace(element.DOMElement?.Placeholder))
        {
            return element.DOMElement.Placeholder;
        }
        return string.Empty;
    }

    private class Response
    {
        [JsonProperty("relations")]
        public int[][] Relations { get; set; }

        [JsonProperty("scores")]
        public float[] Scores { get; set; }
    }
}
