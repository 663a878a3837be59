/*
 * Finds where a page template's evidence tokens sit on a tokenized page and reports the resulting
 * word matches, transformation matrix and page confidence. SuperficialMatch tries evidence tokens
 * longest first and fuzzily finds candidate words for each. It builds a one-word transformation
 * from each candidate and accepts the first one under which enough other evidence tokens also find
 * matching words, then collects the best match per evidence token. Match runs SuperficialMatch for
 * each default matching configuration in turn, refines the transformation from the first
 * successful result and, when the page was rotated for matching, maps the matches back to the
 * original orientation. Matrices are disposable, so each step clones what it keeps and disposes
 * what it drops.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.StringSearch;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    internal class PageMatchingService
    {
        private readonly PageTemplate _pageTemplate;
        private readonly TemplateRender _debugRenderer;

        private const int MaximumWordMatchesToTryPerTemplateToken = 30;
        private const float MinimumOverlapPercentForTokenMatchingOnClassification = 0.50f;

        private readonly FuzzyStringFinder _fuzzyStringFinder = new FuzzyStringFinder();

        public PageMatchingService([NotNull] PageTemplate pageTemplate, [NotNull] TemplateRender debugRenderer)
        {
            Check.NotNull(pageTemplate, nameof(pageTemplate));
            Check.NotNull(debugRenderer, nameof(debugRenderer));
            // Template boxes are compared directly against transformed page boxes, so the template
            // must already be deskewed before a service is built for it.
            Check.Condition(!pageTemplate.IsDeskewNecesary(), "Templates should be deskewed before any matching is done");
            _pageTemplate = pageTemplate;
            _debugRenderer = debugRenderer;
        }

        public PageMatchingOutcome Match(TokenizedPage documentPage, CancellationToken cancellationToken)
        {
            (documentPage, var originalDocumentRotation) = documentPage.RotateWithMostCommonRotation();
            // Configurations are tried in order, and the first one that matches superficially
            // decides the outcome; later ones are not tried.
            foreach (var matchingOptions in TemplateMatchingOptions.DefaultMatchingConfiguration)
            {
                if (cancellationToken.IsCancellationRequested)
                    return PageMatchingOutcome.Fail;
                using var surperficialMatch = SuperficialMatch(documentPage, matchingOptions,
                    cancellationToken);
                if (surperficialMatch.IsMatchSuccessful)
                {
                    // surperficialMatch is disposed at the end of this iteration, so its matches
                    // are copied with their own transformation matrices before being handed on.
                    var matchingWords = Clone(surperficialMatch.MatchedWords);
                    using var pageTransformer = new PageTransformer(documentPage);
                    var transformation = pageTransformer.RefineTransformation(matchingWords, _debugRenderer,
                        originalDocumentRotation);
                    // A failed refinement fails the whole page without trying the remaining
                    // configurations.
                    if (transformation is null) return PageMatchingOutcome.Fail;
                    var pageConfidence =
                        ConfidenceCalculator.CalculatePageLevelConfidence(matchingWords, _pageTemplate.Evidence.Length);
                    // Without rotation, the copied matches and the refined transformation go
                    // straight into the outcome.
                    if (originalDocumentRotation == Rotation.None)
                        return PageMatchingOutcome.Success(matchingWords, transformation, pageConfidence);
                    ImmutableArray<WordMatch> derotatedMatches;
                    // DeRotate builds new matches with cloned matrices, so the copies are disposed
                    // in every case; if mapping throws, the refined transformation is disposed
                    // too, since no outcome will own it.
                    try
                    {
                        derotatedMatches =
                            matchingWords
                                .Select(m => m.DeRotate(originalDocumentRotation, documentPage.Size))
                                .ToImmutableArray();
                    }
                    catch
                    {
                        transformation.Dispose();
                        throw;
                    }
                    finally
                    {
                        MatchingUtils.DisposeAll(matchingWords);
                    }
                    return PageMatchingOutcome.Success(derotatedMatches, transformation, pageConfidence);
                }
            }
            // Reached when no configuration produced a superficial match.
            return PageMatchingOutcome.Fail;
        }

        public PageMatchingOutcome SuperficialMatch(TokenizedPage documentPage, TemplateMatchingOptions matchingOptions, CancellationToken cancellationToken)
        {
            (documentPage, var originalDocumentRotation) = documentPage.RotateWithMostCommonRotation();

            using var pageTransformer = new PageTransformer(documentPage);
            var transformation = FindFirstEvidenceMatchAndCalculateTransformation(documentPage,
                matchingOptions, pageTransformer, cancellationToken);
            // No evidence token led to an accepted transformation, so there is nothing to collect.
            if (transformation is null) return PageMatchingOutcome.Fail;

            try
            {
                // Evidence matches are collected with a zero minimum overlap, looser than the 50%
                // required while searching for the transformation.
                var matchingWords = GetEvidenceMatchesInPages(documentPage, transformation, matchingOptions);
                var pageConfidence =
                    ConfidenceCalculator.CalculatePageLevelConfidence(matchingWords, _pageTemplate.Evidence.Length);
                if (originalDocumentRotation == Rotation.None)
                    return PageMatchingOutcome.Success(matchingWords, transformation, pageConfidence);
                try
                {
                    var derotatedMatches =
                        matchingWords.Select(m => m.DeRotate(originalDocumentRotation, documentPage.Size))
                            .ToImmutableArray();
                    return PageMatchingOutcome.Success(derotatedMatches, transformation, pageConfidence);
                }
                finally
                {
                    // The rotated-frame matches are released once their de-rotated copies exist;
                    // the outcome keeps only the copies.
                    MatchingUtils.DisposeAll(matchingWords);
                }
            }
            catch
            {
                // Any exception before an outcome takes the transformation would otherwise leave
                // the matrix undisposed.
                transformation.Dispose();
                throw;
            }
        }

        // This implementation is very simplistic assuming there are not major distortions in the page [and that the OCR
        // has done well identifying the boundaries of the text tokens]. We assume the distance from one corner of the token
        // relative to any other corner is more or less the same.
        private bool IsMatch(TokenizedPage page, Matrix transformation, TemplateMatchingOptions matchingOptions)
        {
            // Integer truncation applies: with 10 evidence tokens and a 55% setting, 10 * 55 / 100
            // = 5.5 becomes 5 tokens. With no evidence, the loop never runs and the result is
            // false.
            var minimumTokensMatchedForSuccess =
                (int) ((_pageTemplate.Evidence.Length * matchingOptions.MinimumMatchedTemplateFieldPercentage) / 100f);
            var matchedTokens = 0;
            var unmatchedTokens = _pageTemplate.Evidence.Length;
            foreach (var tokenTemplate in _pageTemplate.Evidence)
            {
                // unmatchedTokens counts the tokens not yet examined, so it is decremented before
                // the current token is checked.
                unmatchedTokens -= 1;
                var overlappingWords =
                    MatchingUtils.GetWordsUnderBox(tokenTemplate.Box, page, transformation, MinimumOverlapPercentForTokenMatchingOnClassification);
                // Words containing spaces are also split into pieces that share the original box,
                // so a template token can match one part of a multi-word OCR token.
                var overlappingWordsWithSpaces =
                    overlappingWords.SelectMany(GetListOfSplitWordsWithSpaces);

                var matching = _fuzzyStringFinder.Search(overlappingWords, tokenTemplate.Text,
                    matchingOptions.StringSearchOptions);

                var matchingWithSpaces =
                    _fuzzyStringFinder.Search(overlappingWordsWithSpaces, tokenTemplate.Text,
                        matchingOptions.StringSearchOptions);

                // A token counts once, whether it was found among whole words or among split
                // pieces.
                if (matching.Any() || matchingWithSpaces.Any()) matchedTokens += 1;

                // Even if we were able to match all of the remaining tokens, it wouldn't be enough to meet the criteria
                // of the percentage of matched tokens needed for a sucessful match
                if (matchedTokens + unmatchedTokens < minimumTokensMatchedForSuccess) return false;

                // Success!!
                if (matchedTokens >= minimumTokensMatchedForSuccess) return true;
            }
            return false;
        }

        private ImmutableArray<WordMatch> GetEvidenceMatchesInPages(TokenizedPage page, Matrix transformation, TemplateMatchingOptions matchingOptions)
        {
            var wordMatchesBuilder = ImmutableArray.CreateBuilder<WordMatch>();
            foreach (var tokenTemplate in _pageTemplate.Evidence)
            {
                var overlappingWords =
                    MatchingUtils.GetWordsUnderBox(tokenTemplate.Box, page, transformation, 0);

                var stringMatches = _fuzzyStringFinder.Search(overlappingWords, tokenTemplate.Text,
                    matchingOptions.StringSearchOptions).ToArray();

                if (stringMatches.Any())
                {
                    // The candidate with the lowest Distance wins; OrderBy is stable, so ties keep
                    // search order.
                    var match = stringMatches.OrderBy(r => r.Distance).First();
                    // WordMatch clones the matrix, so the same transformation can be passed for
                    // every token.
                    wordMatchesBuilder.Add(new WordMatch(tokenTemplate, match.Word, transformation, match.NumberOfMergesRequired, match.Distance));
                }
            }
            return wordMatchesBuilder.ToImmutable();
        }

        private static IEnumerable<TokenizedWord> GetListOfSplitWordsWithSpaces(TokenizedWord tokenizedWord)
        {
            // Words without a space yield nothing, because the unsplit word is already searched
            // separately.
            if (tokenizedWord.Text.Contains(" "))
            {
                var splits = tokenizedWord.Text.Split(' ');
                var index = tokenizedWord.IndexInText;
                foreach (var word in splits)
                {
                    yield return new TokenizedWord(tokenizedWord.Box, tokenizedWord.Polygon,
                        word, index, tokenizedWord.OcrConfidence, tokenizedWord.VisualLineNumber);
                    // The index advances past the piece and its separating space: for "ab cd" at
                    // index 10, the pieces get 10 and 13.
                    index += word.Length + 1;
                }
            }
        }

        private Matrix? FindFirstEvidenceMatchAndCalculateTransformation(TokenizedPage page, TemplateMatchingOptions matchingOptions, PageTransformer pageTransformer, CancellationToken cancellationToken)
        {
            // The candidates are all words on the page that have non-blank text and a polygon.
            var words = page.Sections
                .SelectMany(s => s.WordGroups)
                .SelectMany(w => w.Words)
                .Where(IsValidWord).ToList();

            // Longer evidence texts are tried first.
            foreach (var tokenTemplate in _pageTemplate.Evidence.OrderByDescending(t => t.Text.Length))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var matchingWords = _fuzzyStringFinder
                    .Search(words, tokenTemplate.Text, matchingOptions.StringSearchOptions).OrderBy(m => m.Distance)
                    .Take(MaximumWordMatchesToTryPerTemplateToken);

                foreach (var match in matchingWords)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each candidate yields a transformation from this single word pair, which
                    // IsMatch then checks against the whole template.
                    using var wordMatch = pageTransformer.CalculateTransformationWithOneWordMatch(match, tokenTemplate);
                    if (IsMatch(page, wordMatch.Transformation, matchingOptions))
                    {
                        // wordMatch is disposed on leaving this scope, so its matrix is cloned for
                        // the caller, who then owns it.
                        return wordMatch.Transformation.Clone();
                    }
                }
            }
            // Null means no candidate for any evidence token met the threshold.
            return null;
        }

        private static bool IsValidWord(TokenizedWord w)
        {
            return !string.IsNullOrWhiteSpace(w.Text) && w.Polygon != null;
        }

        private ImmutableArray<WordMatch> Clone(ImmutableArray<WordMatch> matchedWords)
        {
            // Each copy gets a fresh matrix, so copies and originals can be disposed
            // independently.
            return matchedWords.Select(m =>
                    new WordMatch(m.TokenTemplate, m.MatchedWord, m.Transformation.Clone(),
                        m.NumberOfMergesRequired, m.Distance))
                .ToImmutableArray();
        }
    }
}
