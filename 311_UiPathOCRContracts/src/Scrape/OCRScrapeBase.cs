/*
 * Adapts a single OCR activity to the scrape engine contract. Subclasses supply
 * GetScrapeArguments, a dictionary keyed by property name. CreateOcrEngineActivity writes those
 * values onto the activity by reflection and returns it for workflow use. ScrapeOCRAsync instead
 * passes the values, plus the image, straight to PerformOCRAsync.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts.Activities;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Scrape
{
    /// <summary>
    /// Implementation of  <see cref="ScrapeEngineBase"/> that uses existing OCR activities
    /// </summary>
    public abstract class OCRScrapeBase : ScrapeEngineBase
    {
        /// <summary>
        /// There is one activity instance per engine; CreateOcrEngineActivity mutates and returns
        /// this same object, so each call overwrites the settings of the one before.
        /// </summary>
        private readonly IOCRActivity _ocrEngineActivity;

        /// <summary>
        /// Initializes a new instance of the <see cref="OCRScrapeBase"/> class.
        /// </summary>
        /// <param name="ocrEngineActivity">The OCR engine activity used in scrape.</param>
        protected OCRScrapeBase(IOCRActivity ocrEngineActivity)
        {
            if (ocrEngineActivity == null)
            {
                throw new ArgumentNullException(nameof(ocrEngineActivity));
            }

            // The activity must also derive from Activity, because CreateOcrEngineActivity returns
            // it as one and its display name is read below.
            if (ocrEngineActivity is not Activity activity)
            {
                throw new ArgumentException("The given activity should extend System.Activities.Activity", nameof(ocrEngineActivity));
            }

            _ocrEngineActivity = ocrEngineActivity;
            // Name prefers a DisplayNameAttribute on the activity type, inherited ones included,
            // and falls back to the instance's DisplayName.
            Name = activity.GetType().GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true)
                .OfType<System.ComponentModel.DisplayNameAttribute>().FirstOrDefault()?.DisplayName ?? activity.DisplayName;
        }

        /// <inheritdoc/>
        public sealed override string Name { get; }

        /// <inheritdoc/>
        public sealed override int Priority { get; } = 100;

        /// <inheritdoc/>
        public abstract override ScrapeControlBase GetScrapeControl();

        /// <summary>
        /// Gets the arguments applied to the OCR engine activity when scraping.
        /// </summary>
        /// <returns>The argument values, keyed by property name.</returns>
        public abstract Dictionary<string, object> GetScrapeArguments();

        /// <inheritdoc/>
        [Obsolete("This method is obsolete. Use GetScrapeControl() instead.")]
        public sealed override ScrapeControlBase GetScrapeControl(ScrapeEngineUsages usage)
        {
            return GetScrapeControl();
        }

        /// <inheritdoc/>
        public sealed override Activity CreateOcrEngineActivity(InArgument<Image> imageArgument)
        {
            _ocrEngineActivity.Image = imageArgument;

            var activityArguments = GetScrapeArguments();

            // Only public instance properties whose name is a key in the arguments are set; keys
            // with no matching property are ignored.
            var properties = _ocrEngineActivity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var property in properties)
            {
                if (activityArguments.TryGetValue(property.Name, out var value))
                {
                    try
                    {
                        // For an InArgument<T> property, the raw value is passed to an
                        // InArgument<T> constructor, so a string for an InArgument<string> becomes
                        // a constant argument; other properties take the value as is.
                        if (property.PropertyType.IsGenericType
                            && property.PropertyType.GetGenericTypeDefinition() == typeof(InArgument<>))
                        {
                            property.SetValue(
                                _ocrEngineActivity,
                                Activator.CreateInstance(property.PropertyType, value));
                        }
                        else
                        {
                            property.SetValue(_ocrEngineActivity, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A value that cannot be assigned is logged and skipped, so the remaining
                        // properties are still set.
                        Trace.TraceError($"Error setting the {_ocrEngineActivity.GetType()} property {property.Name} to {value}: {ex}");
                    }
                }
            }

            // The constructor already checked the type, so this cast cannot yield null.
            return _ocrEngineActivity as Activity;
        }

        /// <inheritdoc/>
        public sealed override async Task<OcrActivityResult> ScrapeOCRAsync(Bitmap image)
        {
            // The bitmap is converted implicitly to InArgument<Image> and stored under the Image
            // key, replacing any subclass value.
            var activityArguments = GetScrapeArguments();
            SetImageOption(activityArguments, image);

            // CancellationToken.None is passed, so this overload always runs the OCR to completion
            // on a thread-pool thread.
            var ocrResult = await Task.Run(() => _ocrEngineActivity.PerformOCRAsync(image, activityArguments, CancellationToken.None)).ConfigureAwait(false);
            return OcrActivityResult.FromOCRResult(ocrResult);
        }

        /// <inheritdoc/>
        public sealed override async Task<OcrActivityResult> ScrapeOCRAsync(Bitmap image, ScrapeEngineUsages usage,  CancellationToken cancellationToken)
        {
            var activityArguments = GetScrapeArguments();
            SetImageOption(activityArguments, image);

            // The token reaches both Task.Run, which does not start if it is already cancelled,
            // and PerformOCRAsync; usage is not read.
            var ocrResult = await Task.Run(() => _ocrEngineActivity.PerformOCRAsync(image, activityArguments, cancellationToken), cancellationToken).ConfigureAwait(false);
            return OcrActivityResult.FromOCRResult(ocrResult);
        }

        /// <summary>
        /// Mutates the dictionary in place, so the one returned by GetScrapeArguments ends up
        /// holding the image.
        /// </summary>
        private void SetImageOption(Dictionary<string, object> options, InArgument<Image> image)
        {
            if (options.ContainsKey("Image"))
            {
                options["Image"] = image;
                return;
            }

            options.Add("Image", image);
        }
    }
}
