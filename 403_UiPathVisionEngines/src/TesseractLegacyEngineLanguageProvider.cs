/*
 * Finds tessdata folders and the languages available in them, once per process through static
 * initializers. The search paths come from an optional first command-line argument, the content
 * folder and the application base directory; each is turned into its tessdata subfolder and kept
 * only if that folder exists. The language list then holds the distinct .traineddata file names
 * across those folders. PreprocessLanguage falls back to eng for blank input and rejects any
 * language that has no model file. TesseractLegacyEngine uses SearchPaths to choose the folder for
 * its native engine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NLog;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Engines
{
    internal class TesseractLegacyEngineLanguageProvider : BaseEngineLanguageProvider
    {
        private const string TessdataFolder = "tessdata";
        internal const string DefaultLanguage = "eng";

        /// <summary>
        /// Ordered list of existing tessdata folders without duplicates; empty if path discovery
        /// failed.
        /// </summary>
        public IReadOnlyCollection<string> SearchPaths => s_searchPaths;

        public override string PreprocessLanguage(string language)
        {
            language = base.PreprocessLanguage(language);

            language = string.IsNullOrWhiteSpace(language) ? DefaultLanguage : language;

            // The match is exact and case-sensitive against model file names: "eng" matches
            // eng.traineddata, but "ENG" does not.
            if (!GetLanguages().Contains(language))
            {
                LogManager.GetCurrentClassLogger().Error("Error setting Google OCR language: " + language);
                throw new OCRException(OCRResultCode.NO_OCR_MODEL_DATA);
            }

            return language;
        }

        public override string[] GetLanguages()
        {
            return s_languages;
        }

        public override string TranslateLanguage(CultureInfo cultureInfo)
        {
            // Returns the three-letter ISO name, for example "eng" for an English culture; a null
            // culture gives null.
            return cultureInfo?.ThreeLetterISOLanguageName;
        }

        private static string[] GetLanguagesInternal()
        {
            var files = new List<string>();
            foreach (var path in s_searchPaths)
            {
                try
                {
                    // Only files directly inside the folder are listed; a folder that cannot be
                    // read is logged and skipped.
                    files.AddRange(Directory.EnumerateFiles(path, "*.traineddata"));
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Warn(ex, "Tesseract data not found at " + path);
                }
            }

            // A language found in several folders appears once.
            return files.Select(Path.GetFileNameWithoutExtension).Distinct().ToArray();
        }

        private static IReadOnlyCollection<string> GetSearchPaths()
        {
            try
            {
                var paths = new List<string>();

                var args = Environment.GetCommandLineArgs();
                // args[0] is the executable, so args[1] is the first user argument, used as an
                // extra root folder.
                if (args.Length > 1 && !string.IsNullOrWhiteSpace(args[1]))
                    paths.Add(AddSearchPath(args[1]));
                paths.Add(AddSearchPath(ContentFolderResolver.ContentFolder));
                paths.Add(AddSearchPath(AppDomain.CurrentDomain.BaseDirectory));

                // Rejected paths come back as null; Distinct folds them into at most one null,
                // which the filter then removes.
                return paths
                    .Distinct()
                    .Where(p => !string.IsNullOrWhiteSpace(p))
                    .ToList();
            }
            catch (Exception privateEx)
            {
                LogManager.GetCurrentClassLogger().Warn(privateEx, "Could not retrieve search paths.");
            }
            return new List<string>();
        }

        private static string AddSearchPath(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    return null;
                }

                // Uri accepts file URIs and absolute local paths, while a relative path makes it
                // throw, and the catch then returns null; trailing separators are trimmed, so
                // C:\app\ becomes C:\app\tessdata.
                path = Path.GetFullPath(new Uri(path).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                path = Path.Combine(path, TessdataFolder);

                if (Directory.Exists(path))
                {
                    return path;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Warn(ex);
            }

            return null;
        }

        /// <summary>
        /// Static initializers run in textual order, so s_searchPaths is filled before
        /// GetLanguagesInternal reads it.
        /// </summary>
        private static readonly IReadOnlyCollection<string> s_searchPaths = GetSearchPaths();
        private static readonly string[] s_languages = GetLanguagesInternal();
    }
}
