/*
 * Argument exception for a content type that no tokenizer supports, exposing the rejected type and
 * the supported types.
 */
using System;
using System.Collections.Generic;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.Digitization
{
    [Serializable]
    internal class InvalidContentTypeException : ArgumentException
    {
        public string ContentType { get; }
        /// <summary>
        /// Filled from the supported original types at construction.
        /// </summary>
        public IEnumerable<string> ValidContentTypes { get; } = ContentTypeUtilities.SupportedOriginalTypes;

        public InvalidContentTypeException(string contentType)
        {
            ContentType = contentType;
        }
    }
}
