/*
 * OCR engine activity for the Microsoft engine, defaulting to English and the Precision profile.
 * Before each run it fills ocrOptions from its language argument and properties, serializes the
 * engine options, then delegates to the base. FindOCRText checks for this type to capture from the
 * screen and set its FilterRegion.
 */
using System;
using System.Activities;

using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class MicrosoftOCR : OCREngineActivity
    {
        private const string DefaultLanguage = "English";

        public MicrosoftOCR()
            : base(DefaultLanguage)
        {
            Profile = OCRProfile.Precision;
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // ocrOptions is rebuilt on every run and filled before base.BeginExecute is called.
            ocrOptions = OCROptions.Create(Engines.MicrosoftOCR, null);
            ocrOptions.Language = Language.Get(context);
            ocrOptions.ExtractWords = ExtractWords;
            ocrOptions.Profile = Profile;

            MicrosoftOptions engineOptions = ocrOptions.GetEngineOptions<MicrosoftOptions>();
            ocrOptions.EngineOptions = engineOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
