/*
 * Extension methods on the Engines enum. Each forwards to EngineProvider to get an engine, test
 * whether one is available, list the available engines or list an engine's languages. GetOcrEngine
 * always passes null as the second argument.
 */
using System.Collections.Generic;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.OCR
{
    public static class OCRWrapper
    {
        public static IEngine GetOcrEngine(this Engines engine)
        {
            return EngineProvider.GetEngine(engine, null);
        }

        public static bool IsOcrEngineAvailable(this Engines engine)
        {
            return EngineProvider.IsAvailable(engine);
        }

        public static ICollection<Engines> GetAvailableOcrEngines()
        {
            return EngineProvider.GetAvailableEngines();
        }

        public static string[] GetOcrLanguages(this Engines engine)
        {
            return EngineProvider.GetLanguages(engine);
        }
    }
}
