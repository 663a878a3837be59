/*
 * Configures an OCR activity for the engine chosen by Engines.GoogleCloud. The common language,
 * word-extraction and profile settings go into a fresh ocrOptions, and the ApiKey argument goes
 * into the engine-specific options. Those options are serialized into ocrOptions.EngineOptions
 * before the base class's asynchronous execution starts.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class GoogleCloudOCR : OCREngineActivity
    {
        private const string DefaultLanguage = "English";

        /// <summary>
        /// API Key
        /// </summary>
        [Category("Logon")]
        [RequiredArgument]
        public InArgument<string> ApiKey { get; set; }

        public GoogleCloudOCR() : base(DefaultLanguage)
        {
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            ocrOptions = OCROptions.Create(Engines.GoogleCloud);

			ocrOptions.Language = this.Language.Get(context);
			ocrOptions.ExtractWords = this.ExtractWords;
			ocrOptions.Profile = this.Profile;

			GoogleCloudOptions engineOptions = ocrOptions.GetEngineOptions<GoogleCloudOptions>();
			engineOptions.ApiKey = ApiKey.Get(context);

			// This must follow the ApiKey assignment so that the key is part of the serialized
			// options.
			ocrOptions.EngineOptions = engineOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
