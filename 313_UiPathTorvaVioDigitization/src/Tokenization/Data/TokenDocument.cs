/*
 * Holds a tokenized document's pages and content type. The constructor, which is also used for
 * JSON deserialization, replaces a default or empty page array with one empty placeholder page. It
 * also turns a null content type into an empty string. Consumers therefore see at least one page.
 */
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    internal struct TokenDocument
    {
        public readonly ImmutableArray<TokenPage> Pages;
        public readonly string ContentType;

        [JsonConstructor]
        public TokenDocument(ImmutableArray<TokenPage> pages, string contentType)
        {
            Pages = pages.IsDefaultOrEmpty
                ? ImmutableArray.Create(TokenPage.EmptyPage)
                : pages;

            ContentType = contentType ?? string.Empty;
        }
    }
}
