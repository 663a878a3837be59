/*
 * Extracts a DOM schema for a target node and maps previously unmatched elements onto the newly
 * extracted elements by identifier, running each attempt through
 * Retry<SchemaMatchingElement[]>.DoAsync. Each attempt asks IDOMExtractorService for a schema
 * built from the request's node, browser type and recovery cache. It then pairs each remaining
 * element with a matching extracted element. Attempts share a history list, so a later attempt can
 * accept a partial result once it has stopped changing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMAutoRecoveryService : IDOMAutoRecoveryService
    {
        private readonly IDOMExtractorService _domExtractorService;
        private readonly ITaggedLogger _logger;

        public DOMAutoRecoveryService(IDOMExtractorService domExtractorService, ITaggedLoggerFactory loggerFactory)
        {
            _domExtractorService = domExtractorService;
            _logger = loggerFactory.Create<DOMAutoRecoveryService>();
        }

        public async Task<SchemaMatchingElement[]> RunAutoRecoveryAsync(DOMAutoRecoveryRequest request, CancellationToken token)
        {
            // Holds one entry per attempt, including empty ones, and outlives the individual
            // attempts so the stability check can look back at earlier results.
            var history = new List<List<SchemaMatchingElement>>();
            // Incremented at the start of each attempt, so the log lines count attempts from 1.
            var retryNo = 0;
            var recoveryList = await Retry<SchemaMatchingElement[]>.DoAsync(async () =>
            {
                _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {++retryNo} ::: START");
                _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: run DOMExtraction");
                var schema = await ExtractAsync(request, token);

                var elements = schema?.GetElements()?.ToArray();
                _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: analysis done with {elements?.Length ?? 0} elements identified");

                token.ThrowIfCancellationRequested();

                var recovered = new List<SchemaMatchingElement>();
                request.RemainingElements.ForEach(re =>
                {
                    // Only the first extracted element with an equal identifier is used. The new
                    // pairing keeps the request's SourceElement and Score and replaces only the
                    // target.
                    var foundNode = elements.FirstOrDefault(e => e.GetIdentifier() == re.TargetIdentifier);
                    if (foundNode != null)
                        recovered.Add(new SchemaMatchingElement
                        {
                            TargetElement = foundNode,
                            SourceElement = re.SourceElement,
                            Score = re.Score
                        });
                });
                history.Add(recovered);

                //has failed to recover anything
                if (recovered.Count == 0)
                {
                    _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: FAIL nothing recovered");
                    // An empty request also ends here, since zero recovered elements is checked
                    // before the all-recovered case.
                    return default;
                }

                //has successfully recovered everything
                if (recovered.Count == request.RemainingElements.Count)
                {
                    _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: OK all elements recovered");
                    return recovered.ToArray();
                }

                //was not able to advance after 3 attempts
                if (history.Count >= 3)
                {
                    // Checks the current attempt against the two before it, comparing by
                    // TargetIdentifier only. For example, if attempts 3, 4 and 5 each recover the
                    // same 2 of 5 elements, attempt 5 returns those 2. An empty attempt among them
                    // fails the comparison.
                    if (history[history.Count - 2].ContentEquals(recovered, (se1, se2) => se1.TargetIdentifier == se2.TargetIdentifier))
                    {
                        if (history[history.Count - 3].ContentEquals(recovered, (se1, se2) => se1.TargetIdentifier == se2.TargetIdentifier))
                        {
                            _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: OK elements partially recovered [{recovered.Count} / {request.RemainingElements.Count}] for 3 attempts");
                            return recovered.ToArray();
                        }
                    }
                }

                _logger.Info?.Write($"RunAutoRecoveryAsync attempt no. {retryNo} ::: FAIL elements partially recovered [{recovered.Count} / {request.RemainingElements.Count}] -> {string.Join(", ", recovered.Select(r => r.TargetIdentifier))}");
                return default;
            }, 0, 10, 300, false);
            return recoveryList;
        }

        /// <summary>
        /// Wraps the request's node and browser type in IndicateElementData and passes the recovery
        /// cache along, so every attempt queries the extractor with identical input.
        /// </summary>
        private async Task<Schema> ExtractAsync(DOMAutoRecoveryRequest request, CancellationToken token)
        {
            var indicateData = new IndicateElementData
            {
                Node = request.TargetNode,
                BrowserType = request.BrowserType
            };
            var dEqRequest = new ExtractDOMRequest
            {
                IndicateData = indicateData,
                RecoveryCache = request.RecoveryCache
            };
            var result = await _domExtractorService.GetSchemaAsync(dEqRequest, token);
            return result;
        }
    }
}
