/*
 * Asks the local CV scraper to detect controls in a screenshot and turns its raw predictions into
 * a DetectControlsResponse. ScrapeAsync builds the input, hands it the image bytes, awaits a new
 * CVScraper and passes any result, with the original image size, to ToControlsResponse. That
 * method numbers the labels of the first prediction, turns each detection box into a
 * RectanglePrediction, removes overlapping boxes of the same class, and maps class numbers back to
 * category types. Tables from every prediction are then gathered. LocalServerSupportTables checks
 * table support by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using UiPath.CV.Models;
using UiPath.CVLocalServer;
using UiPath.CVLocalServer.Core;

namespace UiPath.CV.Client
{
    internal class CVLocalServerHelper 
    {
        /// <summary>
        /// Each call makes a new scraper; the helper keeps no state.
        /// </summary>
        internal ICVScraper GetScraper()
        {
            return new CVScraper();
        }

        public static async Task<DetectControlsResponse> ScrapeAsync(CV.Services.ICvAnalysisRequest request, System.Threading.CancellationToken token)
        {
            // Only control detection is requested here, but ToControlsResponse still reads any
            // tables the result carries.
            CVLocalServerInputRequest input = new CVLocalServerInputRequest
            {
                DetectControls = true,
                DetectCells = false,
                DetectTables = false
            };
            input.PrepareForTransmission(request.ImageData.Image);

            var result = await new CVScraper().ScrapeCVAsync(input, token);
            // A null scrape result gives a null response, so callers must handle null as well as a
            // response with no rectangles.
            return result != null ? ToControlsResponse(result, request.ImageData.ImageSize) : null;
        }

        private static DetectControlsResponse ToControlsResponse(CVResult result, Size imageSize)
        {
            // Null or empty predictions give null, not an empty response.
            if (result.Predictions == null || result.Predictions.Count <= 0)
            {
                return null;
            }
            // Category numbers come only from the first prediction's labels, in first-seen order,
            // skipping empty and repeated labels: ["", "a", "b", "a"] gives a=0, b=1.
            Dictionary<string, int> categoryIndexByName = new Dictionary<string, int>();

            int index = 0;
            foreach (var label in result.Predictions[0].Labels)
            {
                if (!string.IsNullOrEmpty(label) && !categoryIndexByName.ContainsKey(label))
                {
                    categoryIndexByName.Add(label, index++);
                }
            }

            var ret = new DetectControlsResponse();

            // Get all rectangles
            var predictions = new List<RectanglePrediction>();
            // The predictions list carries over between passes: each pass adds its boxes to the
            // boxes that survived the last suppression, and Labels and Rectangles are rebuilt from
            // the whole list, so the values from the last pass stand.
            foreach (var prediction in result.Predictions)
            {
                // Sometimes, when the user sets a new cvAnalysisType, FastRcnn returns an old type of tensor, with the flag missing 
                // just continue removing all rectangles affected by this, since next call 
                // FastRcnn will return the correct with flag; one frame missed. 
                var imagetoControlbounds = CvResponseConverters.ConvertBoxesTensorToXYWH(prediction.DetectionBoxes, imageSize);
                // With no Flags list the count is 0, so every box gets CvFlagType.None; a shorter
                // list gives None to the boxes past its end.
                int flagsCount = prediction.Flags == null ? 0 : prediction.Flags.Count;
                for (var j = 0; j < prediction.DetectionBoxes.Count; ++j)
                {
                    // The class value is turned into an int to index this prediction's Labels. The
                    // label must also be a key from the first prediction, because
                    // categoryIndexByName is read with the indexer.
                    var label = prediction.Labels[Convert.ToInt32(prediction.DetectionClasses[j])];
                    // Boxes whose class maps to an empty label are dropped.
                    if (string.IsNullOrEmpty(label))
                    {
                        continue;
                    }

                    // Without a DetectionMask every box is marked DesignTime.
                    predictions.Add(new RectanglePrediction
                    {
                        Rect = new Rectangle(imagetoControlbounds[j, 0], imagetoControlbounds[j, 1], imagetoControlbounds[j, 2], imagetoControlbounds[j, 3]),
                        ClassIndex = categoryIndexByName[label],
                        Score = prediction.DetectionScores[j],
                        ConfidenceType = prediction.DetectionMask != null ? prediction.DetectionMask[j] : (int)VisionConfidenceType.DesignTime,
                        Flag = j >= flagsCount ? (int)CvFlagType.None : prediction.Flags[j]
                    });
                } // number of rectangles

                // Same-class boxes that overlap by at least half are suppressed, and earlier boxes
                // win.
                predictions = RectanglePrediction.ApplyNms(predictions, 0.5f);
                // Convert to client data types
                ret.Labels = categoryIndexByName.OrderBy(item => item.Value)
                    .Select(item => CvResponseConverters.ToVisionCategoryType(item.Key))
                    .ToArray();

                // ClassIndex can index Labels directly because Labels is ordered by the same
                // numbers the map assigned.
                ret.Rectangles = predictions
                    .Select(item => new RectanglePredictionData
                    {
                        Rectangle = item.Rect,
                        Score = item.Score,
                        ConfidenceType = CvResponseConverters.ToConfidenceType(item.ConfidenceType),
                        CategoryType = ret.Labels[item.ClassIndex],
                        Flag = (CvFlagType)item.Flag
                    })
                    .ToArray();
            } // number of predictions

            var tables = new List<CvTableData>();
            foreach (var prediction in result.Predictions)
            {
                if (prediction.Tables != null && prediction.Tables.Count != 0)
                {
                    // TablesData is paired with Tables by position, so it needs at least as many
                    // entries as Tables.
                    tables.AddRange(prediction.Tables.Select(
                        (x, i) => CvResponseConverters.ModelTableToCvTable(x, prediction.TablesData[i])
                    ));
                }
            }
            // When there are no tables the result is an empty array, not null.
            ret.Tables = tables.ToArray();

            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1808", Justification = "Don't want to load the DLL")]
        public static bool LocalServerSupportTables()
        {
            // If the scraper type has no such property, the method reports no table support
            // instead of failing; if the property exists, its value is cast to bool.
            var prop = typeof(CVScraper).GetProperty("SupportsTable", BindingFlags.Static | BindingFlags.NonPublic);
            return prop != null && (bool)prop.GetValue(null, null);
        }
    }
}
