/*
 * Adds semantic-service headers to an outgoing request and returns the same collection so calls
 * can chain. The megapixel count goes either in its own header, formatted by GetMegapixels from a
 * size or a number, or inside the metadata header.
 */
using System.Drawing;
using System.Net.Http.Headers;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class HttpRequestHeadersExtensions
    {
        /// <summary>
        /// Add appends another value if the header is already present; it does not replace it.
        /// </summary>
        public static HttpRequestHeaders AddMegapixels(this HttpRequestHeaders headers, Size size)
        {
            headers.Add("X-UIPATH-SEMANTIC-MP", size.GetMegapixels());
            return headers;
        }

        public static HttpRequestHeaders AddMegapixels(this HttpRequestHeaders headers, double megapixels)
        {
            headers.Add("X-UIPATH-SEMANTIC-MP", megapixels.GetMegapixels());
            return headers;
        }

        public static HttpRequestHeaders AddTokens(this HttpRequestHeaders headers, int tokens)
        {
            headers.Add("X-UIPATH-SEMANTIC-TOKENS", tokens.ToString());
            return headers;
        }

        public static HttpRequestHeaders AddDetectionType(this HttpRequestHeaders headers, string detectionType)
        {
            headers.Add("X-UIPATH-SEMANTIC-DETECTION-TYPE", detectionType);
            return headers;
        }

        /// <summary>
        /// Serializes an anonymous object with one megapixels member to JSON, then Base64-encodes
        /// it as the header value.
        /// </summary>
        public static HttpRequestHeaders AddComputerVisionMetadata(this HttpRequestHeaders headers, double megapixels)
        {
            var metadata = new { megapixels };
            headers.Add("X-UIPATH-Metadata", metadata.ToJson().ToBase64());
            return headers;
        }
    }
}
