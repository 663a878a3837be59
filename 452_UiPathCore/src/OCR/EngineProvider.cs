using System.Collections.Generic;
using System.Linq;
using UiPath.Vision.Engines;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// Creates the OCR engine that an <see cref="Engines"/> value names, from the engines in the
    /// build: Tesseract (the GOOGLE, Google and TESSERACT names) and the Microsoft cloud engine.
    /// The other engines (MODI, OmniPage, Nuance, ABBYY, Google cloud, Microsoft desktop) are not
    /// installed here.
    /// </summary>
    public static class EngineProvider
    {
        static readonly Engines[] s_tesseractNames = { Engines.TESSERACT, Engines.GOOGLE, Engines.Google };

        /// <summary>
        /// A new engine; with a language, the engine must read it.
        /// </summary>
        public static IEngine GetEngine(Engines engine, string language)
        {
            BaseEngine created = Create(engine);
            if (created == null)
            {
                throw new OCRException(OCRResultCode.ENGINE_INITIALIZE_FAILED, "The OCR engine " + engine + " is not installed.");
            }
            if (language != null && !created.GetLanguages().Contains(language))
            {
                created.Dispose();
                throw new OCRException(OCRResultCode.NO_OCR_MODEL_DATA, "The OCR engine " + engine + " has no data for the language " + language + ".");
            }
            return created;
        }

        /// <summary>
        /// True when the engine can run here: Tesseract needs its language data, the cloud engine
        /// only its key at recognition time.
        /// </summary>
        public static bool IsAvailable(Engines engine)
        {
            if (engine == Engines.MicrosoftCloud)
            {
                return true;
            }
            return s_tesseractNames.Contains(engine) && GetLanguages(engine).Length > 0;
        }

        public static ICollection<Engines> GetAvailableEngines()
        {
            return ((Engines[])System.Enum.GetValues(typeof(Engines))).Where(IsAvailable).ToList();
        }

        public static string[] GetLanguages(Engines engine)
        {
            using (BaseEngine created = Create(engine))
            {
                return created == null ? new string[0] : created.GetLanguages();
            }
        }

        static BaseEngine Create(Engines engine)
        {
            if (s_tesseractNames.Contains(engine))
            {
                return new TesseractLegacyEngine();
            }
            if (engine == Engines.MicrosoftCloud)
            {
                return new MicrosoftCloudEngine();
            }
            return null;
        }
    }
}
