/*
 * Finds values on tokenized pages by locating a target text, optionally confirming it with anchor
 * texts, and reading the words in an offset region. For each page, the target and each anchor are
 * fuzzy-searched among the page's section words, and each hit becomes a scored Area. With anchors,
 * Anchor2Service pairs target hits with anchor hits. Each resulting match is turned into a box
 * placed relative to the hit's centre, and the words overlapping that box form the value. Matches
 * from all pages are returned with the highest confidence first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.StringSearch;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.Shared.Anchor2;
namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased
{
    internal class AnchorBasedService
    {
        /// <summary>
        /// Minimum share of overlap a word's box needs with the computed value box to count as part
        /// of the value.
        /// </summary>
        private readonly double _minOverlapPercentage;
        private readonly StringSearchOptions _stringSearchOptions;

        private readonly FuzzyStringFinder _fuzzyStringFinder = new FuzzyStringFinder();
        private readonly IAnchor2Service _anchor2Service = new Anchor2Service();

        public AnchorBasedService(double minOverlapPercentage, StringSearchOptions stringSearchOptions)
        {
            Check.NotNull(stringSearchOptions, nameof(stringSearchOptions));

            _minOverlapPercentage = minOverlapPercentage;
            _stringSearchOptions = stringSearchOptions;
        }

        public IEnumerable<AnchorBasedMatch> Extract(FieldDescriptor fieldDescriptor, TokenizedPage[] pages)
        {
            Check.NotNull(fieldDescriptor, nameof(fieldDescriptor));
            Check.NotNull(pages, nameof(pages));

            // The result is lazy, so each enumeration searches all pages again and re-sorts.
            var matches = pages
                .SelectMany(page => GetMatchesInPage(fieldDescriptor, page))
                .OrderByDescending(match => match.Confidence);

            return matches;
        }

        private IEnumerable<AnchorBasedMatch> GetMatchesInPage(FieldDescriptor fieldDescriptor, TokenizedPage page)
        {
            var matches = FindTargetMatchesInPage(fieldDescriptor, page)
                .Select(targetMatch => CreateAnchorBasedMatch(page, targetMatch, fieldDescriptor));

            return matches;
        }

        private IEnumerable<Anchor2Match> FindTargetMatchesInPage(FieldDescriptor fieldDescriptor, TokenizedPage page)
        {
            var wordsToSearch = page.GetWordsInSections();

            // The `targetMatchCandidates` can be more than one, because we perform a fuzzy search.
            var targetMatchCandidates = FindCandidates(fieldDescriptor.Target.Text, wordsToSearch);
            var matches = FindTargetMatches(fieldDescriptor, targetMatchCandidates, wordsToSearch);

            return matches;
        }

        private AnchorBasedMatch CreateAnchorBasedMatch(TokenizedPage page, Anchor2Match match, FieldDescriptor fieldDescriptor)
        {
            // Words are fetched from the page again for each match and filtered by overlap with
            // the box built from the hit, the descriptor's target area and the offset.
            var descriptorTargetOffsetBox = ApplyOffset(match.Target.Region, fieldDescriptor.Target.Area, fieldDescriptor.Offset);
            var matchWords = page.GetWordsInSections().Where(word => word.Box.IsOverlapping(descriptorTargetOffsetBox, _minOverlapPercentage));
            var confidence = GetMatchConfidence(match);

            return new AnchorBasedMatch(matchWords, confidence, page.PageIndex);
        }

        private static Box ApplyOffset(Rectangle targetMatchArea, Box targetArea, Box offset)
        {
            // Example: a hit 50 wide at Left 100, Top 200, Height 20 has its centre at X 125, Y
            // 210, and the scaled offset's Top and Left are added to that centre.
            var scaledOffset = ScaleArea(targetMatchArea, targetArea, offset);
            var targetMidY = targetMatchArea.Top + targetMatchArea.Height / 2f;
            var targetMidX = targetMatchArea.Left + targetMatchArea.Width / 2f;
            var matchOffset = Box.CreateUncheckedWithNoRounding(scaledOffset.Top + targetMidY, scaledOffset.Left + targetMidX, scaledOffset.Width, scaledOffset.Height);

            return matchOffset;
        }

        private static Rectangle ScaleArea(Rectangle matchArea, Box descriptorArea, Box value)
        {
            // The factor is the descriptor width divided by the hit width, and it is used on both
            // axes. A descriptor 100 wide and a hit 50 wide give 2.
            var scaleFactors = descriptorArea.Width / matchArea.Width;
            var result = value.Scale(scaleFactors, scaleFactors).ToRectangle();

            return result;
        }

        /// <summary>
        /// The find target step will find all the matched areas of the target and all the matched areas of the anchors. <br />
        /// Then create match components between the target and all the anchors. <br />
        /// For example if we have 2 matches of the target and 2 matches of the same anchor, will results in 4 separated matches.
        /// </summary>
        private IEnumerable<Anchor2Match> FindTargetMatches(FieldDescriptor fieldDescriptor, IEnumerable<FuzzySearchMatch> targetMatchCandidates, ImmutableArray<TokenizedWord> wordsToSearch)
        {
            // Without anchors, each fuzzy target hit is a match by itself, with an empty anchor
            // list.
            if (fieldDescriptor.Anchors == null || !fieldDescriptor.Anchors.Any())
            {
                return targetMatchCandidates.Select(c => new Anchor2Match(CreateArea(c), Enumerable.Empty<AreaMatch>()));
            }

            var anchorInfos = fieldDescriptor.Anchors.Select(a => CreateAnchorInfo(a, wordsToSearch));
            var targetInfo = new TargetInfo(fieldDescriptor.Target.Area.ToRectangle());
            var targetAreas = targetMatchCandidates.Select(CreateArea);
            targetInfo.AddMatches(targetAreas);
            // Both scale factors are 1, the Distance positional factor is turned off, and each
            // anchor is created as Required.
            var anchor2result = new Anchor2Container
            {
                Target = targetInfo,
                DesignTimeScaleFactor = 1,
                RuntimeScaleFactor = 1,
                Version = Anchor2Version.V2
            };

            anchor2result.AddAnchors(anchorInfos);
            anchor2result.DisableFactor(PositionFactors.Distance);
            var matches = _anchor2Service.GetMatches(anchor2result);
            return matches;
        }

        private AnchorInfo CreateAnchorInfo(DomElement descriptorAnchor, ImmutableArray<TokenizedWord> wordsToSearch)
        {
            var clusters = FindCandidates(descriptorAnchor.Text, wordsToSearch).Select(CreateArea);
            var result = new AnchorInfo(descriptorAnchor.Area.ToRectangle(), AnchorType.Required);
            result.AddMatches(clusters);

            return result;
        }

        private IEnumerable<FuzzySearchMatch> FindCandidates(string text, IEnumerable<TokenizedWord> words)
        {
            var result = _fuzzyStringFinder.SearchWithRemoveDuplicates(words, text, _stringSearchOptions);
            // A null search result is treated as no candidates, so the later Select calls never
            // see null.
            return result ?? Enumerable.Empty<FuzzySearchMatch>();
        }

        private static Area CreateArea(FuzzySearchMatch searchMatch)
        {
            var result = new Area(searchMatch.Word.Polygon.GetBoundingBox().ToRectangle(), GetFuzzySearchConfidence(searchMatch));

            return result;
        }

        private static float GetFuzzySearchConfidence(FuzzySearchMatch fuzzySearchMatch)
        {
            // Example: a distance of 1 on a 5-letter word gives 1 - 1/5 = 0.8.
            return 1.0f - ((float)fuzzySearchMatch.Distance / fuzzySearchMatch.Word.Text.Length);
        }

        private static float GetMatchConfidence(Anchor2Match match)
        {
            // Without anchors, the target's content score is used unchanged.
            if (match.Anchors.Count == 0)
            {
                return (float)match.Target.ContentScore;
            }

            // Example: with 2 anchors, a content total of 2.4 and a positional score of 1.5 give
            // 3.9 / 6 = 0.65. The result must stay within 0 to 1, or the AnchorBasedMatch
            // constructor check rejects it.
            return (float)(match.ContentTotalScore + match.PositionalScore) / (3.0f * match.Anchors.Count);
        }
    }
}
