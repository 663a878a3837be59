/*
 * Learns keywords for document types from human-validated extraction results and writes them back
 * through the keyword provider. UpdateLearningInformation turns the validated document-type
 * evidence into a single keyword confirmed once, then reads all stored ClassificationInformation.
 * It either adds a new entry for the type or merges the keyword into the existing entry, raising
 * the confirmation count when an equivalent keyword is already stored. A one-slot semaphore
 * serializes updates, so the read, merge and save of the whole collection cannot interleave
 * between concurrent callers. Dispose releases the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.DocumentClassification.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning
{
    internal class KeywordLearningManager : IDisposable
    {
        /// <summary>
        /// Cap passed to DropLeastRelevantKeywords when an existing entry is merged.
        /// </summary>
        private const int MaxKeywords = 256;
        private readonly IKeywordProvider _storage;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public KeywordLearningManager(IKeywordProvider storage)
        {
            Check.NotNull(storage, nameof(storage));
            _storage = storage;
        }

        public async Task<string> UpdateLearningInformation(ExtractedData humanValidatedData, TokenizedDocument document)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var extractedClassificationInformation = GetHumanValidatedInformation(humanValidatedData, document);
                if (extractedClassificationInformation == null)
                {
                    // Evidence that is missing, custom-selected or empty yields null, and the
                    // caller gets null with no storage read or save; the finally block still
                    // releases the semaphore.
                    return null;
                }

                var existingClassificationInformation = await _storage.GetKeywords().ConfigureAwait(false);
                IList<ClassificationInformation> newClassificationInformation = new List<ClassificationInformation>(existingClassificationInformation);
                // With nothing stored yet, the collection starts with just the extracted entry.
                if (!newClassificationInformation.Any())
                {

                    newClassificationInformation = new List<ClassificationInformation>
                    {
                        new ClassificationInformation(extractedClassificationInformation.DocumentTypeId,
                            extractedClassificationInformation.Keywords)
                    };
                }
                else
                {
                    var existingClassificationInfo =
                        newClassificationInformation.SingleOrDefault(c => c.DocumentTypeId == extractedClassificationInformation.DocumentTypeId);

                    if (existingClassificationInfo == null)
                    {
                        var updatedClassificationInfo = new ClassificationInformation(extractedClassificationInformation.DocumentTypeId, extractedClassificationInformation.Keywords);
                        newClassificationInformation.Add(updatedClassificationInfo);
                    }
                    else
                    {
                        // Cleanup existing vector, possibly removing least relevant keywords; below
                        // MaxKeywords the same instance comes back.
                        var prunedClassificationInfo = existingClassificationInfo.DropLeastRelevantKeywords(MaxKeywords);

                        // The extracted entry always holds exactly one keyword, built in
                        // GetHumanValidatedInformation, so index 0 is the keyword being confirmed.
                        // KeywordUtils.StringSequencesAreEquivalent decides whether a stored
                        // keyword matches it.
                        var existingKeyword = prunedClassificationInfo.Keywords.SingleOrDefault
                            (k => KeywordUtils.StringSequencesAreEquivalent(k.Values, extractedClassificationInformation.Keywords[0].Values));

                        var updatedKeywords = prunedClassificationInfo.Keywords.ToList();

                        Keyword updatedKeyword;

                        if (existingKeyword == null)
                        {
                            updatedKeyword = extractedClassificationInformation.Keywords[0];
                        }
                        else
                        {

                            // A matched keyword is replaced by a new one with its count
                            // incremented, so a keyword confirmed 3 times comes back with 4. The
                            // two-argument constructor resets LastUpdated to now and confidence to
                            // unset.
                            updatedKeyword = new Keyword(existingKeyword.Values,
                                existingKeyword.NumberOfTimesConfirmed + 1);
                            updatedKeywords.Remove(existingKeyword);
                        }

                        updatedKeywords.Add(updatedKeyword);

                        var updatedClassificationInfo = new ClassificationInformation(
                            extractedClassificationInformation.DocumentTypeId,
                            updatedKeywords.ToImmutableArray());
                        // Remove matches through ClassificationInformation.Equals, by id ignoring
                        // case. The updated entry is then appended at the end of the list.
                        newClassificationInformation.Remove(existingClassificationInfo);
                        newClassificationInformation.Add(updatedClassificationInfo);
                    }
                }

                // Returns the string the provider's SaveKeywords gives back for the full
                // collection.
                return await _storage.SaveKeywords(newClassificationInformation.ToImmutableArray()).ConfigureAwait(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _semaphore?.Dispose();
            }
        }

        private static ClassificationInformation GetHumanValidatedInformation(ExtractedData humanValidatedData, TokenizedDocument document)
        {
            var typeEvidence = humanValidatedData.LogicalDocument.DocumentTypeField;

            // Only a non-null, non-custom, non-empty reference is used to pick words out of the
            // document.
            if (typeEvidence.Reference == null || typeEvidence.Reference.IsCustomSelected || typeEvidence.Reference.IsEmpty)
            {
                Trace.TraceInformation($"Keyword classifier training: evidence for document id {document.DocumentId} is custom selection or empty, unable to use for training.");
                return null;
            }

            var humanValidatedKeywords =
                    KeywordUtils.SeparateKeywordsFromExtractedValue(document, typeEvidence);

            // The result carries the logical document's type id and a single keyword with a
            // confirmation count of 1.
            return new ClassificationInformation(
                humanValidatedData.LogicalDocument.DocumentTypeId, 
                ImmutableArray.Create(new Keyword(humanValidatedKeywords, 1)));
        }
    }
}
