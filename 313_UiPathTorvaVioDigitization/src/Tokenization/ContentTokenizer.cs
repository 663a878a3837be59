/*
 * Turns content into page tasks and then into a finished document. GetTokenPages selects the only
 * tokenizer that accepts the content type and wraps each raw page task in a continuation that
 * builds token sections. TokenizeAsync takes the collected pages, runs every post-processor in
 * order, and builds the DOM. Errors are surfaced as TokenizationException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Digitization.Tokenization.Sections;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    internal sealed class ContentTokenizer : IContentTokenizer
    {
        private readonly IEnumerable<IPostProcessor> _postProcessors;
        private readonly IEnumerable<ITokenizer> _tokenizers;

        public ContentTokenizer(IEnumerable<ITokenizer> tokenizers, IEnumerable<IPostProcessor> postProcessors)
        {
            _tokenizers = tokenizers;
            _postProcessors = postProcessors;
        }

        public async Task<TokenizedDocument> TokenizeAsync(ImmutableArray<TokenPage> pages, Content content, CancellationToken token)
        {
            try
            {
                var document = await TryProcess(pages, content, token).ConfigureAwait(false);
                var dom = DomBuilder.BuildDom(document);
                return dom;
            }
            catch (TokenizationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including from post-processors or DOM building, is wrapped
                // with its message.
                throw new TokenizationException(ex, "Error Tokenizing Document {0}", ex.Message);
            }
        }

        public IEnumerable<PageTask<TokenPage>> GetTokenPages(Content content, CancellationToken token)
        {
            var pageTasks = GetTokenizer(content.ContentId, content.ContentType)
                .Tokenize(content.ContentId, content, token);

            // Select is deferred, so each raw page task is wrapped only when the caller enumerates
            // to it.
            return pageTasks.Select(p => TokenizePage(content.ContentId, p, token));
        }

        private async Task<TokenizedContent> TryProcess(ImmutableArray<TokenPage> pages, Content content, CancellationToken token)
        {
            var tokenDocument = new TokenDocument(ImmutableArray.CreateRange(pages), content.ContentType);
            var tokenizedContent = new TokenizedContent(content.ContentId, tokenDocument);
            return await PostProcess(tokenizedContent, content, token).ConfigureAwait(false);
        }

        private async Task<TokenizedContent> PostProcess(TokenizedContent document, Content content, CancellationToken token)
        {
            var currentDocument = document;
            // Post-processors run in sequence, each getting the previous one's output, so their
            // order in the collection matters.
            foreach (var postProcessor in _postProcessors)
            {
                currentDocument = await postProcessor
                    .PostProcess(currentDocument, content, token)
                    .ConfigureAwait(false);
            }

            return currentDocument;
        }

        private ITokenizer GetTokenizer(string correlationId, string contentType)
        {
            // SingleOrDefault throws if more than one tokenizer accepts the type, so exactly one
            // must match.
            var tokenizer = _tokenizers.SingleOrDefault(t => t.CanProcess(contentType));
            if (tokenizer == null)
            {
                // The warning is traced before the condition check, with the same correlation id
                // and content type.
                Trace.TraceWarning("[{0}] Unable to find a tokenizer capable of handling content type {1}", correlationId, contentType);
            }

            Check.Condition(tokenizer != null, "[{0}] Unsupported content type {1}", correlationId, contentType);
            return tokenizer;
        }

        private static PageTask<TokenPage> TokenizePage(string correlationId, PageTask<RawPage> pageTask, CancellationToken ct)
        {
            // The token page task follows the raw task; if the raw task faulted, t.Result throws
            // and the new task faults too. NeedsOcr is copied so DocumentDigitizer can decide
            // whether the page holds a parallelism slot.
            return new PageTask<TokenPage>(
                pageTask.Task.ContinueWith(t => TokenizePage(correlationId, t.Result), ct),
                pageTask.NeedsOcr);
        }

        public static TokenPage TokenizePage(string correlationId, RawPage page)
        {
            var sections = CreatePageSections(page);
            // The page size comes from the raw page's width and height.
            var size = DocumentProcessing.Contracts.Box.CreateSize(page.Width, page.Height);
            return new TokenPage(sections, size, page.PageNumber, page.Context);
        }

        private static ImmutableArray<TokenSection> CreatePageSections(RawPage page)
        {
            return PageBuilder.BuildPageSections(page);
        }
    }
}
