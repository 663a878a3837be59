using System;
using System.Runtime.InteropServices;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core
{
    /// <summary>
    /// Converts the UiPath Vision Engine into the OCREngine type
    /// </summary>
    internal static class OCREngineConversion
    {
        /// <summary>
        /// Converts a Vision Engine into the UI Framework's OCR Engine
        /// </summary>
        public static OCREngine ConvertEngine(this Engines engine)
        {
            // Any engine other than MODI maps to Tesseract, so this conversion loses detail for
            // other engines.
            return engine.Equals(Engines.MODI) ? OCREngine.OCR_MODI : OCREngine.OCR_TESSERACT;
        }

        /// <summary>
        /// Converts the UI Framework's OCR Engine into a Vision Engine
        /// </summary>
        public static Engines ConvertEngine(this OCREngine engine)
        {
            // Any OCREngine other than OCR_MODI comes back as TESSERACT.
            return OCREngine.OCR_MODI.Equals(engine) ? Engines.MODI : Engines.TESSERACT;
        }
    }

    /// <summary>
    /// The options that can be used with Scrape activity.
    /// </summary>
    public class ScrapeOptions
    {
        /// <summary>
        /// Sets the specified attribute with the specified value.
        /// </summary>
        private void Set(string attribute, object value)
        {
            // The options object is created with the field initializer, so this only fails if that
            // factory call returned null.
            if (this.uiScrapeOptions == null)
            {
                throw new InvalidScrapeOptionsException();
            }

            try
            {
                this.uiScrapeOptions.Set(attribute, value);
            }
            catch (COMException ex)
            {
                // COM failures from the framework are rethrown as ArgumentException, which keeps
                // the value and attribute name in the message.
                throw new ArgumentException(string.Format("The {0} is not a valid value for attribute {1}", value, attribute), ex);
            }
        }

        /// <summary>
        /// Gets the specified attribute's value.
        /// </summary>
        private object Get(string attribute)
        {
            // Unlike Set, this does not check for a null options object first, so a null one
            // surfaces as NullReferenceException.
            try
            {
                return this.uiScrapeOptions.Get(attribute);
            }
            catch (COMException ex)
            {
                throw new ArgumentException(string.Format("Get value of attribute {0} failed", attribute), ex);
            }
        }

        /// <summary>
        /// Gets or sets the scraping method.
        /// </summary>
        public ScrapingMethod ScrapingMethod
        {
            get
            {
                // The stored value is cast directly, so the framework must return a boxed
                // ScrapingMethod (or its underlying type) for this to work.
                return (ScrapingMethod)Get("scrapingmethod");
            }
            set
            {
                Set("scrapingmethod", value);
            }
        }
        /// <summary>
        /// Gets or sets the OCR engine used.
        /// </summary>
        public Engines OcrEngine { get; set; }

        /// <summary>
        /// Gets or sets the OCR language used.
        /// </summary>
        public string OcrLanguage { get; set; }

        /// <summary>
        /// Gets or sets the OCR engine mode.
        /// </summary>
        public OCREngineMode OcrEngineMode { get; set; }

        /// <summary>
        /// Gets or sets the OCR profile used.
        /// </summary>
        public OCRProfile OcrProfile { get; set; }

        /// <summary>
        /// Gets or sets the Extract Info used. Set this option on true if you want to include also the TextInfo array
        /// </summary>
        public bool ExtractInfo
        {
            get
            {
                // Convert.ToBoolean accepts the numeric or string forms a COM attribute may
                // return.
                return Convert.ToBoolean(Get("extractinfo"));
            }
            set
            {
                Set("extractinfo", value);
            }
        }
        /// <summary>
        /// Gets or sets the Ignore Hidden flag. It controls whether to ignore the hidden part of an image and prevent content detection within that region.
        /// </summary>
        public bool IgnoreHidden
        {
            get
            {
                return Convert.ToBoolean(Get("ignorehidden"));
            }
            set
            {
                Set("ignorehidden", value);
            }
        }
        /// <summary>
        /// Gets or sets the Invert flag. It controls whether to invert the manipulated image prior OCR process.
        /// </summary>
        public bool Invert
        {
            get
            {
                return Convert.ToBoolean(Get("invert"));
            }
            set
            {
                Set("invert", value);
            }
        }
        /// <summary>
        /// Gets or sets the allowed characters used in OCR process. It specified the characters to be allowed in the OCR process.
        /// </summary>
        public string AllowedCharacters { get; set; }

        /// <summary>
        /// Gets or sets the disallowed characters used in OCR process. It specified the characters not to be allowed in the OCR process.
        /// </summary>
        public string DeniedCharacters { get; set; }

        /// <summary>
        /// Gets or sets the Formatted Text flag. It controls whether to represent text in a formatted way (with whitespaces). White spaces are added between words if the distance between 2 words is at least the average char length;
        /// </summary>
        public bool FormattedText
        {
            get
            {
                return Convert.ToBoolean(Get("formattedtext"));
            }
            set
            {
                Set("formattedtext", value);
            }
        }
        /// <summary>
        /// Gets or sets a string that describes how the received text is to be split when line percent level is 0.
        /// </summary>
        public string Separators
        {
            get
            {
                // A direct cast, so a non-string value from the framework throws
                // InvalidCastException.
                return (string)Get("separators");
            }
            set
            {
                Set("separators", value);
            }
        }
        /// <summary>
        /// Gets or sets the OCR scale level for the image that was processed. It specifies the scale level for further OCR process.
        /// </summary>
        public int OcrScaleLevel { get; set; }


        /// <summary>
        /// Default constructor for Scrape Options.
        /// </summary>
        public ScrapeOptions() { }

        /// <summary>
        /// Created for every instance, so each ScrapeOptions owns its own framework options object.
        /// </summary>
        internal UiScrapeOptions uiScrapeOptions = UiFactory.Instance.NewUiScrapeOptions();
    }
}
