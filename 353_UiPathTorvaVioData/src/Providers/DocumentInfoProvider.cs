/*
 * Serves one document's views for an operation context. The DOM and the original file come from
 * the content store, the taxonomy comes from the taxonomy provider, and each is mapped into the
 * caller-facing model before it is returned. A missing DOM or original yields null rather than an
 * exception, and text passes through unchanged. The original bytes are encoded as a base64 data
 * URI, so a caller can embed the file directly.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using DocumentTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;

namespace UiPath.TorvaVio.Data.Providers
{
    internal class DocumentInfoProvider : IDocumentInfoProvider
    {
        private readonly IContentProvider _store;
        private readonly ITaxonomyProvider _taxonomyProvider;

        public DocumentInfoProvider(
            IContentProvider store, ITaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(store, nameof(store));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _store = store;
            _taxonomyProvider = taxonomyProvider;
        }

        public async Task<Document?> GetDom(OperationContext context)
        {
            var doc = await _store.GetDom(context).ConfigureAwait(false);
            if (doc == null)
            {
                return null;
            }

            return DocumentModelMapper.MapDocument(doc);
        }


        public async Task<string?> GetFormattedData(OperationContext context)
        {
            var content = await _store.GetOriginal(context).ConfigureAwait(false);

            if (content == null)
            {
                return null;
            }

            // Reached only when the store returned content, because a null original returns null
            // above.
            return await CreateDataUri(content).ConfigureAwait(false);
        }

        public async Task<string?> GetText(OperationContext context)
        {
            return await _store.GetText(context).ConfigureAwait(false);
        }

        public async Task<DocumentTaxonomy?> GetTaxonomy(OperationContext context)
        {
            var taxonomy = await _taxonomyProvider.GetDocumentTaxonomy(context).ConfigureAwait(false);
            // Unlike the DOM and original getters, there is no null check here: the provider's
            // result goes straight to TaxonomyModelMapper.Map.
            return TaxonomyModelMapper.Map(taxonomy);
        }

        public static async Task<string> CreateDataUri(Content content)
        {
            using (var contentStream = content.GetStream())
            {
                // The buffer is sized from content.Length, so the whole original is held in memory
                // before encoding; base64 turns every 3 bytes into 4 characters.
                var bytes = new byte[content.Length];
                // Reads until the buffer is full or the stream ends.
                await Content.ReadFullyAsync(contentStream, bytes, content.Length).ConfigureAwait(false);

                // The result has the form data:<content type>;base64,<payload>, e.g.
                // "data:application/pdf;base64,..." for a PDF.
                return new StringBuilder("data:")
                    .Append(content.ContentType)
                    .Append(";base64,")
                    .Append(Convert.ToBase64String(bytes))
                    .ToString();
            }
        }
    }
}
