using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;

using UiPath.Vision;
using UiPath.Vision.OCR;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Returns rectangle and text pairs and also sets the full text on Text.
    /// </summary>
    public abstract class OCREngineActivity : AsyncCodeActivity<IEnumerable<KeyValuePair<Rectangle, string>>>
    {
        /// <summary>
        /// Output of the activity
        ///</summary>
        [Category("Output")]
        public OutArgument<string> Text { get; set; }

        /// <summary>
        /// Input image
        ///</summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<System.Drawing.Image> Image { get; set; }

        /// <summary>
        /// Specify the OCR profile which best suites your needs
        ///</summary>
        [Category("Options")]
        public OCRProfile Profile { get; set; } = OCRProfile.Neutral;

        /// <summary>
        /// Extracts isolated words
        /// </summary>
        [Category("Options")]
        public bool ExtractWords { get; set; }

        /// <summary>
        /// Restricts OCR to a part of the screen
        /// </summary>
        [Category("Options")]
        public Region FilterRegion { get; set; }

        /// <summary>
        /// Language used for OCR
        /// </summary>
        [Category("Options")]
        public InArgument<string> Language { get; set; }

        /// <summary>
        /// <para>
        /// Scale factor that can be used to enhance OCR input.
        /// Note that the Language and Profile options are designed to get the best results, and in most cases should not be changed.
        /// The values that can be used cover the following domains (DPI = Dots Per Inch):
        /// <list type="bullet">
        /// <item>
        /// <term>Lesser than 1</term>
        /// <description>must be used if input is over 200 DPI.</description>
        /// </item>
        /// <item>
        /// <term>Close to 1</term>
        /// <description>must be used if input is around 100-200DPI.</description>
        /// </item>
        /// <item>
        /// <term>Greater than 1</term>
        /// <description>must be used if input is under 100 DPI.</description>
        /// </item>
        /// </list> 
        /// The default value is 1.
        /// </para>
        /// </summary>        
        [Category("Options")]
        public InArgument<double> Scale { get; set; } = 1;

        /// <summary>
        /// Hidden from the designer and from serialization; the private setter means nothing
        /// outside this class assigns it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Obsolete]
        public string[] Languages { get; private set; }

        /// <summary>
        /// BeginExecute overwrites FilterRegion and Scale on these options each run, so they
        /// reflect the most recent execution.
        /// </summary>
        protected OCROptions ocrOptions;

        internal OCROutput OCRResult;

        /// <summary>
        /// Replaced on every BeginExecute; Cancel signals the most recent one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        protected OCREngineActivity(string defaultLanguage)
        {
            // Property initializers run before this body, so Performance replaces the Neutral
            // initializer.
            Profile = OCRProfile.Performance;
            Language = defaultLanguage;
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Inputs are read here on the workflow thread; the delegate below only uses captured
            // values.
            var image = Image.Get(context);
            // A null FilterRegion yields a null rectangle, which applies no region.
            ocrOptions.FilterRegion = FilterRegion?.Rectangle;
            ocrOptions.Scale = Scale.Get(context);
            Func<OCROutput> getFunc = () =>
            {
                return new Image(image, 0).ScrapeOCR(ocrOptions, _cancellationTokenSource.Token);
            };
            // Stored so EndExecute calls EndInvoke on the same delegate instance.
            context.UserState = getFunc;

            // Delegate.BeginInvoke runs the scrape on a thread-pool thread.
            return getFunc.BeginInvoke(callback, state);
        }

        protected override IEnumerable<KeyValuePair<Rectangle, string>> EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var getFunc = (Func<OCROutput>)context.UserState;
            try
            {
                // EndInvoke rethrows any exception raised by ScrapeOCR.
                var output = getFunc.EndInvoke(result);
                // Kept even when the text is empty, before that case raises an error.
                this.OCRResult = output;
                if (string.IsNullOrEmpty(output.Text))
                    throw new Exception("Scrape returned empty text.");

                Text.Set(context, output.Text);
                // Without per-region data, the whole text is returned as one pair with
                // Rectangle.Empty.
                if (output.TextInfo == null || output.TextInfo.Count == 0)
                    return new List<KeyValuePair<Rectangle, string>>() { new KeyValuePair<Rectangle, string>(Rectangle.Empty, output.Text) };
                else return output.TextInfo.ToList().ConvertAll(textInfo => new KeyValuePair<Rectangle, string>(textInfo.Rectangle, textInfo.Text));
            }
            catch (OperationCanceledException)
            {
                // A canceled scrape yields a null result and leaves Text unset.
                return null;
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            // The token is signalled first, then the base handles the activity's cancellation.
            _cancellationTokenSource.Cancel();

            base.Cancel(context);
        }        
    }
}
