/*
 * Configures the Google OCR engine and then defers to the shared OCR engine base. The constructor
 * sets the defaults: language "eng", scale 2.0, single-line profile and empty character filters.
 * Each BeginExecute rebuilds ocrOptions from the current properties and serializes the
 * Google-specific settings into EngineOptions. Only then does it call the base BeginExecute.
 */
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    using System;
    using System.Activities;
    using System.ComponentModel;

    using UiPath.Vision.OCR;

    public class GoogleOCR : OCREngineActivity
    {
        /// <summary>
        /// Passed to the base constructor as the default value of Language.
        /// </summary>
        private const string DefaultLanguage = "eng";

        [Category("Options")]
        public string AllowedCharacters { get; set; }

        [Category("Options")]
        public string DeniedCharacters { get; set; }

        [Category("Options")]
        public bool Invert { get; set; }

        public GoogleOCR() : base(DefaultLanguage)
        {
            this.Scale = 2.0;
            this.DeniedCharacters = string.Empty;
            this.AllowedCharacters = string.Empty;
            this.Profile = OCRProfile.SingleLine;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // ocrOptions is rebuilt on every execution, so settings from an earlier run do not
            // carry over. It is fully filled before base.BeginExecute is called.
            this.ocrOptions = OCROptions.Create(Engines.Google, null);
            this.ocrOptions.Language = this.Language.Get(context);
            this.ocrOptions.ExtractWords = this.ExtractWords;
            this.ocrOptions.Profile = this.Profile;

            var googleOptions = this.ocrOptions.GetEngineOptions<GoogleOptions>();

            // A null filter leaves the engine-specific default in place. With the constructor
            // defaults, empty strings are passed for both filters.
            if (this.AllowedCharacters != null)
            {
                googleOptions.AllowedCharacters = this.AllowedCharacters;
            }

            if (this.DeniedCharacters != null)
            {
                googleOptions.DeniedCharacters = this.DeniedCharacters;
            }

            googleOptions.Invert = this.Invert;

            // The engine options are serialized only after every Google-specific field, Invert
            // included, has been set.
            this.ocrOptions.EngineOptions = googleOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
