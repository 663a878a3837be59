/*
 * Configures an OCR activity for the engine chosen by Engines.ABBYYCloud. At execution it builds a
 * fresh ocrOptions from the activity's language, word-extraction and profile settings. It then
 * adds the logon arguments to the engine-specific options and serializes those into
 * ocrOptions.EngineOptions before calling the base class's asynchronous execution.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class AbbyyCloudOCR : OCREngineActivity
    {
        private const string DefaultLanguage = "English";

        /// <summary>
        /// Application ID
        /// </summary>
        [Category("Logon")]
        [RequiredArgument]
        public InArgument<string> ApplicationID { get; set; }

        /// <summary>
        /// Application Password
        /// </summary>
        [Category("Logon")]
        [RequiredArgument]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Server Url
        /// </summary>
        [Category("Logon")]
        public InArgument<string> ServerUrl { get; set; }

        /// <summary>
        /// Profile starts as OCRProfile.Default, and the default language is passed to the base
        /// constructor.
        /// </summary>
        public AbbyyCloudOCR() : base(DefaultLanguage)
        {
            this.Profile = OCRProfile.Default;
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            this.ocrOptions = OCROptions.Create(Engines.ABBYYCloud);

			this.ocrOptions.Language = this.Language.Get(context);
			this.ocrOptions.ExtractWords = this.ExtractWords;
			this.ocrOptions.Profile = this.Profile;

			AbbyyCloudOptions engineOptions = this.ocrOptions.GetEngineOptions<AbbyyCloudOptions>();

			engineOptions.ApplicationId = this.ApplicationID.Get(context);
			engineOptions.Password = this.Password.Get(context);
			engineOptions.ServerUrl = this.ServerUrl.Get(context);

			// This runs after all three logon fields are set, so they are part of what is
			// serialized. ServerUrl has no RequiredArgument attribute, unlike the other two.
			ocrOptions.EngineOptions = engineOptions.Serialize();

            return base.BeginExecute(context, callback, state);
        }
    }
}
