/*
 * Computes GDI+ matrices that map positions on a scanned page onto template coordinates, using
 * words matched between the two. The constructor builds a deskew rotation about the page center
 * from the page's skew angle. Every later calculation starts from that rotation, and Dispose
 * releases it. CalculateTransformationWithOneWordMatch fits one word to its template box by
 * deskew, width scaling and centering. RefineTransformation combines several exact matches: it
 * measures angles and distances between word pairs, corrects the rotation, scales by the farthest
 * pair and translates by the average center offset.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    internal class PageTransformer : IDisposable
    {
        /// <summary>
        /// Angle correction needs at least this many trusted pairs; n exact matches give n(n-1)/2
        /// pairs, so three words (3 pairs) are not enough and four (6 pairs) are, unless some pairs
        /// are filtered out.
        /// </summary>
        private const int MinNumbersOfPairsToAttemptAngleCorrect = 4;

        private readonly TokenizedPage _page;
        /// <summary>
        /// Deskew rotation built once per page; it is the starting point for all transforms, is
        /// owned by this instance and is freed in Dispose.
        /// </summary>
        private readonly Matrix _deskewMatrix;

        public PageTransformer(TokenizedPage page) {
            _page = page;
            _deskewMatrix = GetDeskewMatrix(page);
        }

        public Matrix RefineTransformation(ImmutableArray<WordMatch> matchedWords,
            TemplateRender debug,
            Rotation originalDocumentRotation) {
            Check.NotEmpty(matchedWords, nameof(matchedWords));

            // Only matches with zero edit distance are trusted for the multi-word fit.
            List<WordMatch> wordMatches = matchedWords.Where(m => m.Distance == 0).ToList();

            // With fewer than two exact matches no pair can be measured, so the match with the
            // smallest Distance plus NumberOfMergesRequired supplies the transform; e.g. sums 1
            // and 2 pick the first, and ties keep input order.
            if (wordMatches.Count < 2) {
                WordMatch wordMatchToDominateTransformation =
                    matchedWords.OrderBy(m => m.Distance + m.NumberOfMergesRequired).First();

                return wordMatchToDominateTransformation.Transformation;
            }

            return CalculateTransformationWithAllMatches(wordMatches);
        }

        private Matrix CalculateTransformationWithAllMatches(List<WordMatch> wordMatches) {
            // 1. Calculate distances and angles between all pairs of word matches, measuring these
            // metrics in the Template (reference measurements) and in the Page (to be measured and adjusted)
            List<WordMatchPairMeasurement> allPairs = CalculateMeasurements(wordMatches, _deskewMatrix);

            // Every pair was dropped as suspicious, so no transform is produced and callers
            // receive null.
            if (allPairs.Count == 0) {
                return null;
            }

            // 2. Adjust rotation matrix(based on deskew angle of the page) by correcting for the 
            // detected angle errors(i.e. difference between measurements from step 1.)
            using (Matrix rotationMatrix = CorrectMatrixForDeskewErrors(_deskewMatrix, allPairs)) {
                // 3. Rotate point pairs with the corrected matrix and measure again(like in Step 1.)
                allPairs = CalculateMeasurements(wordMatches, rotationMatrix);

                if (allPairs.Count == 0) {
                    return null;
                }

                // 4. Calculate a scaling factor to correct for deviation in _absolute_ distance between    
                // points(measured in steps 1. and 3.) based on the pair
                // that lies farthest apart on the page
                WordMatchPairMeasurement worstCase = allPairs.OrderByDescending(m => m.DistanceInPage).FirstOrDefault();
                // E.g. a pair 400 apart in the template and 500 apart on the page gives 0.8,
                // shrinking the page to template size.
                double scalingFactor = worstCase.DistanceInTemplate / worstCase.DistanceInPage;

                // Scaling is about the page center, so it does not move that point.
                using (Matrix scaleMatrix = GetScalingMatrix((float) scalingFactor)) {
                    // 5. Apply the deviation correction to the currently calculated transformation.
                    scaleMatrix.Multiply(rotationMatrix);

                    // 6. Calculate measurements for the last time. Those measurements should only contain translation errors.
                    allPairs = CalculateMeasurements(wordMatches, scaleMatrix);

                    if (allPairs.Count == 0) {
                        return null;
                    }
                    
                    // Words from surviving pairs only; Union drops repeats so each word counts
                    // once in the averages.
                    var relevantMatches = allPairs.Select(p => p.Match1)
                        .Union(allPairs.Select(p => p.Match2))
                        .ToList();
                    // Average offset from transformed page word centers to template box centers;
                    // e.g. offsets 5 and 3 give 4.
                    var avgXdiff = relevantMatches.Average(m => m.TokenTemplate.Box.HorizontalCenter -
                                                                             m.MatchedWord.Polygon.Transform(scaleMatrix)
                                                                                 .GetCenter().X);
                    var avgYdiff = relevantMatches.Average(m => m.TokenTemplate.Box.VerticalCenter -
                                                                             m.MatchedWord.Polygon.Transform(scaleMatrix)
                                                                                 .GetCenter().Y);

                    // This matrix is not in a using block because it is returned to the caller.
                    Matrix translationMatrix = GetTranslationMatrix((float) avgXdiff, (float) avgYdiff);

                    // Prepending scaleMatrix makes the final order rotate, scale, then translate.
                    translationMatrix.Multiply(scaleMatrix);
                    return translationMatrix;
                }
            }
        }

        /// <summary>
        /// Pairs the template token with its fuzzy match, carrying the match's merge count and
        /// distance and a transform fitted to this single word.
        /// </summary>
        public WordMatch CalculateTransformationWithOneWordMatch(
            Data.StringSearch.FuzzySearchMatch matchedWord, TokenTemplate templateToken) {
            using (Matrix transform = CalculateTransformationWithOneReferenceBox(matchedWord.Word, templateToken)) {
                return new WordMatch(templateToken, matchedWord.Word, transform, matchedWord.NumberOfMergesRequired, matchedWord.Distance);
            }
        }
        
        private Matrix CorrectMatrixForDeskewErrors(Matrix matrixToCorrect, List<WordMatchPairMeasurement> allPairs) {
            // Returns a clone even when no correction is made, so the caller's using block never
            // disposes _deskewMatrix.
            if (allPairs.Count < MinNumbersOfPairsToAttemptAngleCorrect) {
                return matrixToCorrect.Clone();
            }

            // Mean of template-minus-page angles in degrees, each already folded into [-90, 90].
            double avgDeskewError = allPairs.Average(p => p.AngleDeviation);

            using (var correctionMatrix = new Matrix()) {
                // IMPORTANT: Measurements from step 1. should be taken at the same "zoom" as the page matrix 
                // i.e. rotation's rotationalOrigin should be equal to page's center
                Box pageBox = _page.Size;
                float pageCenterX = (float) pageBox.HorizontalCenter;
                float pageCenterY = (float) pageBox.VerticalCenter;
                    
                // Rotating about the page center matches the deskew rotation's origin, so both are
                // rotations about the same point.
                correctionMatrix.RotateAt((float) avgDeskewError, new PointF(pageCenterX, pageCenterY));

                Matrix resultMatrix = matrixToCorrect.Clone();
                // Rotations about one center commute, so the order of this product does not change
                // the result.
                resultMatrix.Multiply(correctionMatrix);

                return resultMatrix;
            }
        }

        /// <summary>
        /// Measures every pair of matches under the given transform. A pair whose angle deviation
        /// reaches 10 degrees marks both words as suspicious. Afterwards every pair containing a
        /// marked word is removed, even one that passed; e.g. with words A, B, C and A–C deviating
        /// 15 degrees, all three pairs are dropped.
        /// </summary>
        private List<WordMatchPairMeasurement> CalculateMeasurements(List<WordMatch> wordMatches, Matrix transform) {
            List<WordMatchPairMeasurement> allPairs = new List<WordMatchPairMeasurement>();

            var wordsWithSuspiciousMeasurements = new List<WordMatch>();
            for (int i = 0; i < wordMatches.Count - 1; ++i) {
                for (int j = i + 1; j < wordMatches.Count; ++j) {
                    WordMatch firstWordMatch = wordMatches[i];
                    WordMatch secondWordMatch = wordMatches[j];

                    WordMatchPairMeasurement measurement = CalculateMeasurements(firstWordMatch, secondWordMatch, transform);
                    if (Math.Abs(measurement.AngleDeviation) < 10) {
                        allPairs.Add(measurement);
                    }
                    else {
                        wordsWithSuspiciousMeasurements.Add(measurement.Match1);
                        wordsWithSuspiciousMeasurements.Add(measurement.Match2);
                        Trace.TraceError(
                            $@"Unexpectedly large angle difference ({measurement.AngleDeviation}) was found between words '{firstWordMatch.TokenTemplate.Text}' and '{secondWordMatch.TokenTemplate.Text}'. 
                                       It is possible that one or both of these words was a poor candidate for evidence because their position is not fixed in relation to the rest of the evidence!");
                    }
                }
            }

            // Measurements which included words with unexpectedly large error cannot be relied upon.
            allPairs = allPairs.Where(p => !wordsWithSuspiciousMeasurements.Contains(p.Match1) && !wordsWithSuspiciousMeasurements.Contains(p.Match2)).ToList();

            return allPairs;
        }

        /// <summary>
        /// Transforms both page words, then compares the angle and center distance between them
        /// with those of their template boxes.
        /// </summary>
        private WordMatchPairMeasurement CalculateMeasurements(WordMatch word1, WordMatch word2, Matrix transform) {
            Polygon poly1 = word1.MatchedWord.Polygon.Transform(transform);
            Polygon poly2 = word2.MatchedWord.Polygon.Transform(transform);

            double templateAngle = GetAngle(word1.TokenTemplate.Box, word2.TokenTemplate.Box);
            double pageAngle = GetAngle(poly1, poly2);

            double angleDeviation = templateAngle - pageAngle;
            // Each angle lies in [-90, 90], so the difference lies in [-180, 180]; folding by 180
            // treats the line as undirected, e.g. 89 minus -89 gives 178, which folds to -2.
            if (angleDeviation > 90) {
                angleDeviation -= 180;
            }
            if (angleDeviation < -90) {
                angleDeviation = 180 + angleDeviation;
            }

            double templateDistance = GetDistance(word1.TokenTemplate.Box, word2.TokenTemplate.Box);
            double pageDistance = GetDistance(poly1, poly2);

            return new WordMatchPairMeasurement {
                Match1 = word1,
                Match2 = word2,
                DistanceInTemplate = templateDistance,
                DistanceInPage = pageDistance,
                AngleDeviation = angleDeviation
            };
        }

        private double GetAngle(Box box1, Box box2) {
            return GetAngle(new PointF((float) box1.HorizontalCenter, (float) box1.VerticalCenter),
                new PointF((float) box2.HorizontalCenter, (float) box2.VerticalCenter));
        }

        private double GetAngle(Polygon box1, Polygon box2) {
            return GetAngle(box1.GetCenter(), box2.GetCenter());
        }

        /// <summary>
        /// Ordering the points by X makes deltaX non-negative, so the result is in [-90, 90]
        /// degrees whichever point comes first; with equal X the else branch keeps argument order
        /// and the result is +90 or -90.
        /// </summary>
        private double GetAngle(PointF point1, PointF point2) {
            PointF left, right;
            if (point1.X < point2.X) {
                left = point2;
                right = point1;
            } else {
                left = point1;
                right = point2;
            }

            double deltaX = left.X - right.X;
            return Math.Atan2(left.Y - right.Y, deltaX) * 180 / Math.PI;
        }

        /// <summary>
        /// RotateAt takes degrees, so SkewAngle is applied as degrees, rotating about the page
        /// center.
        /// </summary>
        private static Matrix GetDeskewMatrix(TokenizedPage page) {
            var matrix = new Matrix();

            if (Math.Abs(page.SkewAngle) < 0) {
                return matrix;
            }
            Box box = page.Size;
            var pageCenterX = (float) box.HorizontalCenter;
            var pageCenterY = (float) box.VerticalCenter;

            matrix.RotateAt(page.SkewAngle, new PointF(pageCenterX, pageCenterY));

            return matrix;
        }

        /// <summary>
        /// Fits one word: deskew it, scale it so its bounding-box width equals the template box
        /// width, then move its center onto the box center. The returned matrix applies those three
        /// steps in that order.
        /// </summary>
        private Matrix CalculateTransformationWithOneReferenceBox(TokenizedWord matchedWord, TokenTemplate templateToken) {
            Polygon wordPoly = matchedWord.Polygon;
            wordPoly = wordPoly.Transform(_deskewMatrix);

            using (var fitMatrix = GetScalingMatrix(wordPoly, templateToken.Box)) {
                wordPoly = wordPoly.Transform(fitMatrix);

                // Prepending the deskew makes fitMatrix deskew first, then scale.
                fitMatrix.Multiply(_deskewMatrix);

                // Computed from the already scaled polygon, so the translation aligns centers
                // after scaling.
                Matrix translationToBoxMatrix = GetTranslationMatrix(wordPoly, templateToken.Box);

                wordPoly.Transform(translationToBoxMatrix);

                // Prepending fitMatrix yields deskew, scale, translate; e.g. a deskewed word 50
                // wide against a template box 100 wide is scaled by 2 before centering.
                translationToBoxMatrix.Multiply(fitMatrix);

                return translationToBoxMatrix;
            }
        }

        private static Matrix GetTranslationMatrix(Polygon wordPoly, Box templatePageBox) {
            PointF wordPolyCenter = wordPoly.GetCenter();
            double xOffset = templatePageBox.HorizontalCenter - wordPolyCenter.X;
            double yOffset = templatePageBox.VerticalCenter - wordPolyCenter.Y;

            return GetTranslationMatrix((float) xOffset, (float) yOffset);
        }

        private static Matrix GetTranslationMatrix(float xOffset, float yOffset) {
            var translationMatrix = new Matrix();
            translationMatrix.Translate(xOffset, yOffset);

            return translationMatrix;
        }

        /// <summary>
        /// Uses width only and scales both axes by the same factor, keeping the word's aspect
        /// ratio.
        /// </summary>
        private Matrix GetScalingMatrix(Polygon wordPoly, Box templateTokenBox) {
            double scaleFactor = templateTokenBox.Width / wordPoly.GetBoundingBox().Width;

            return GetScalingMatrix((float)scaleFactor);
        }

        /// <summary>
        /// Scales about the page center by moving it to the origin, scaling and moving back, each
        /// step appended so they apply in that order; e.g. center (500, 400), factor 2, point (600,
        /// 400) becomes (700, 400).
        /// </summary>
        private Matrix GetScalingMatrix(float factor) {
            float centerX = (float) _page.Size.HorizontalCenter;
            float centerY = (float) _page.Size.VerticalCenter;

            var scaleMatrix = new Matrix();
            scaleMatrix.Translate(-centerX, -centerY, MatrixOrder.Append);
            scaleMatrix.Scale(factor, factor, MatrixOrder.Append);
            scaleMatrix.Translate(centerX, centerY, MatrixOrder.Append);

            return scaleMatrix;
        }

        /// <summary>
        /// Euclidean distance between box centers; the polygon overload below does the same for
        /// polygon centers.
        /// </summary>
        private static double GetDistance(Box box1, Box box2) {
            return Math.Sqrt(Math.Pow(box1.HorizontalCenter - box2.HorizontalCenter, 2) +
                             Math.Pow(box1.VerticalCenter - box2.VerticalCenter, 2));
        }

        private static double GetDistance(Polygon poly1, Polygon poly2) {
            PointF center1 = poly1.GetCenter();
            PointF center2 = poly2.GetCenter();

            return Math.Sqrt(Math.Pow(center1.X - center2.X, 2) + Math.Pow(center1.Y - center2.Y, 2));
        }
        
        /// <summary>
        /// Only the deskew matrix needs freeing; with disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                _deskewMatrix?.Dispose();
            }
        }

        public void Dispose() {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
