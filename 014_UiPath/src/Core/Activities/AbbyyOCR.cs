/*
 * Configures an OCR activity for the engine chosen by Engines.ABBYYSDK, filling ocrOptions from
 * the common language, word-extraction and profile settings before the base class runs it.
 */
using System;
using System.Activities;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class AbbyyOCR : OCREngineActivity
    {
        private const string DefaultLanguage = "English";

        public AbbyyOCR() : base(DefaultLanguage)
        {
            this.Language = DefaultLanguage;
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            ocrOptions = OCROptions.Create(Engines.ABBYYSDK);

			ocrOptions.Language = this.Language.Get(context);
			ocrOptions.ExtractWords = this.ExtractWords;
			ocrOptions.Profile = this.Profile;

			// No engine-specific field is set here, so only the values that GetEngineOptions
			// supplies are serialized.
			AbbyyOptions engineOptions = ocrOptions.GetEngineOptions<AbbyyOptions>();

			ocrOptions.EngineOptions = engineOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
