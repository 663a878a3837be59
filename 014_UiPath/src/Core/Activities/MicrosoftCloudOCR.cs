/*
 * Configures an OCR activity for the engine chosen by Engines.MicrosoftCloud, using the same flow
 * as the other engine activities. The common settings go into a fresh ocrOptions and the ApiKey
 * into the engine options, which are then serialized into EngineOptions before the base class
 * runs.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class MicrosoftCloudOCR : OCREngineActivity
    {
        /// <summary>
        /// Unlike the other engines here, the default language is not a named language; it is the
        /// value "AutoDetect".
        /// </summary>
        private const string DefaultLanguage = "AutoDetect";

        /// <summary>
        /// API Key
        /// </summary>
        [Category("Logon")]
        [RequiredArgument]
        public InArgument<string> ApiKey { get; set; }

        public MicrosoftCloudOCR() : base(DefaultLanguage)
        {
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            ocrOptions = OCROptions.Create(Engines.MicrosoftCloud);

			ocrOptions.Language = this.Language.Get(context);
			ocrOptions.ExtractWords = this.ExtractWords;
			ocrOptions.Profile = this.Profile;

			MicrosoftCloudOptions engineOptions = ocrOptions.GetEngineOptions<MicrosoftCloudOptions>();
			engineOptions.ApiKey = ApiKey.Get(context);

			ocrOptions.EngineOptions = engineOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
