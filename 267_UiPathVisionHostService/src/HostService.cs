/*
 * Runs vision work (OCR scraping and neural-net control detection) behind a host service and
 * tracks in-flight calls so the process can tell when it is idle. Each public operation wraps its
 * work in a RefContext, which raises a shared static counter on entry and lowers it on exit,
 * restarting a shared stopwatch both times under one lock. IsIdle reads that shared state. The
 * control detector is built from app settings only when FindControls first needs it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UiPath.Vision.Core.OCR;
using UiPath.Vision.Hosting.Service;
using UiPath.Vision.NeuralNet;
using UiPath.Vision.OCR;
using UiPath.NeuralNet;
using Newtonsoft.Json;
using System.Configuration;

namespace UiPath.Vision.Host.Service
{
    internal class HostService : HostServiceBase, IHostService
    {
        /// <summary>
        /// Performs visual inference on a screenshot
        /// </summary>
        /// <param name="input">Capturing information</param>
        /// <param name="options">Inference options</param>
        /// <param name="output">Label outputs with uncertainties and anchoring</param>
        /// <returns>status code</returns>
        public OCRResultCode Scrape(OCRInput input, OCROptions options, out OCROutput output)
        {
            // The context keeps the call counted as active for the whole scrape, so IsIdle cannot
            // report idle while it runs.
            using (new RefContext())
                return VisionClient.Scrape(input, options, out output);
        }

        /// <summary>
        /// The factory runs on first access to Value; Lazy's default mode runs it once even when
        /// the first calls overlap.
        /// </summary>
        private readonly Lazy<NeuralNetControlDetector> _neuralNetDetector =
            new Lazy<NeuralNetControlDetector>(() =>
            {
                var metaInfo = JsonConvert.DeserializeObject<NeuralNetMetaInfo>(File.ReadAllText(ConfigurationManager.AppSettings["metaInfo"]));
                // A missing or unparsable modelType setting falls back to None instead of
                // throwing.
                if (!Enum.TryParse(ConfigurationManager.AppSettings["modelType"], out NeuralNetModelType neuralNetModelType))
                    neuralNetModelType = NeuralNetModelType.None;

                return new NeuralNetControlDetector(ConfigurationManager.AppSettings["modelPath"], neuralNetModelType, metaInfo);
            });

        public FindControlsResponse FindControls(ImageData imageData, System.Drawing.Point? location)
        {
            using (new RefContext())
            {
                System.Drawing.Bitmap resultBmp;
                var imgBytes = imageData.Image;
                // An existing image file takes precedence over the in-memory bytes; a path that
                // does not exist falls back to imageData.Image.
                if (imageData.ImageFile != null && File.Exists(imageData.ImageFile))
                {
                    imgBytes = File.ReadAllBytes(imageData.ImageFile);
                }
                using (var ms = new MemoryStream(imgBytes))
                    resultBmp = new System.Drawing.Bitmap(ms);

                var findControlsResult = _neuralNetDetector.Value.DetectControls(resultBmp, location, false);

                // Labels are filled before the null check, so a null detection result still
                // returns the label set, with Rectangles left unset.
                var responses = new FindControlsResponse
                {
                    Labels = _neuralNetDetector.Value.Labels
                };

                if (findControlsResult == null)
                    return responses;

                var result = findControlsResult.Select(item => new RectanglePredictionData() { Predictions = item.Predictions, Rectangle = item.Rect, }).ToArray();

                responses.Rectangles = result;
                return responses;
            }
        }
    }

    internal abstract class HostServiceBase
    {
        private static readonly TimeSpan SAutoCloseIdleTime = TimeSpan.FromMinutes(1);
        private static readonly Stopwatch SIdleStopwath = Stopwatch.StartNew();
        private static readonly object SSyncObject = new object();
        private static int _sRefCount;

        internal class RefContext : IDisposable
        {
            public RefContext()
            {
                lock (SSyncObject)
                {
                    _sRefCount++;
                    // Restarting here and in Dispose makes the idle window count from the latest
                    // entry or exit of any call.
                    SIdleStopwath.Restart();
                }
            }
            public void Dispose()
            {
                lock (SSyncObject)
                {
                    SIdleStopwath.Restart();
                    _sRefCount--;
                }
            }
        }

        /// <summary>
        /// Shutdown Host32
        /// </summary>
        public void Shutdown()
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Check if the communication channel is alive
        /// </summary>
        /// <returns>true if the server responds</returns>
        public bool Ping() => true;

        public static bool IsIdle()
        {
            lock (SSyncObject)
                return SIdleStopwath.Elapsed > SAutoCloseIdleTime && !(_sRefCount > 0);
        }
    }
}
