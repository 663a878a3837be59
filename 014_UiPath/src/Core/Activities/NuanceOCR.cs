/*
 * Configures an OCR activity for the engine chosen by Engines.Nuance. The common language,
 * word-extraction and profile settings go into a fresh ocrOptions, and the SDK location goes into
 * the engine options as SdkPath. The engine options are then serialized into EngineOptions and the
 * base class runs.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public sealed class NuanceOCR : OCREngineActivity
    {
        private const string DefaultLanguage = "English";

        /// <summary>
        /// Location of the engine
        /// </summary>
        [Category("Options")]
        [Browsable(false)]
        [DefaultValue(null)]
        public InArgument<string> SdkLocation { get; set; }

        public NuanceOCR() : base(DefaultLanguage)
        {
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            ocrOptions = OCROptions.Create(Engines.Nuance);

			ocrOptions.Language = this.Language.Get(context);
			ocrOptions.ExtractWords = this.ExtractWords;
			ocrOptions.Profile = this.Profile;

			NuanceOptions engineOptions = ocrOptions.GetEngineOptions<NuanceOptions>();
            engineOptions.SdkPath = this.SdkLocation.Get(context);

			ocrOptions.EngineOptions = engineOptions.Serialize();

			return base.BeginExecute(context, callback, state);
        }
    }
}
