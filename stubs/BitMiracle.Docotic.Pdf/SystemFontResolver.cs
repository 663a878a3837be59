using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>
    /// Gives PDFsharp the machine's TrueType fonts (the Windows fonts folder, /usr/share/fonts, /usr/local/share/fonts),
    /// by file name: a family that is missing takes the nearest free outline font of its kind (Liberation, DejaVu,
    /// FreeFont), and a style that is missing is simulated.
    /// </summary>
    internal sealed class SystemFontResolver : IFontResolver
    {
        private static readonly string[] s_sansSerif = { "arial", "LiberationSans", "DejaVuSans", "FreeSans" };

        private static readonly Dictionary<string, string[]> s_substitutes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["Arial"] = s_sansSerif,
            ["Courier New"] = new[] { "cour", "LiberationMono", "DejaVuSansMono", "FreeMono" },
            ["Times New Roman"] = new[] { "times", "LiberationSerif", "DejaVuSerif", "FreeSerif" },
        };

        private static readonly Lazy<Dictionary<string, string>> s_files = new Lazy<Dictionary<string, string>>(FindFontFiles);

        /// <summary>Installs this resolver unless the process has set one.</summary>
        internal static void EnsureInstalled()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var names = s_substitutes.TryGetValue(familyName, out var substitutes)
                ? substitutes
                : new[] { familyName.Replace(" ", string.Empty) }.Concat(s_sansSerif);
            foreach (var name in names)
            {
                foreach (var (suffix, simulateBold, simulateItalic) in StyleSuffixes(bold, italic))
                {
                    if (s_files.Value.ContainsKey(name + suffix))
                    {
                        return new FontResolverInfo(name + suffix, simulateBold, simulateItalic);
                    }
                }
            }

            return null;
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(s_files.Value[faceName]);

        /// <summary>File name endings of the style (Windows, Liberation and DejaVu names), then the plainer faces to simulate it from.</summary>
        private static IEnumerable<(string, bool, bool)> StyleSuffixes(bool bold, bool italic)
        {
            if (bold && italic)
            {
                return new[] { ("-BoldItalic", false, false), ("-BoldOblique", false, false), ("bi", false, false), ("z", false, false),
                    ("-Bold", false, true), ("bd", false, true), ("", true, true), ("-Regular", true, true) };
            }

            if (bold)
            {
                return new[] { ("-Bold", false, false), ("bd", false, false), ("", true, false), ("-Regular", true, false) };
            }

            if (italic)
            {
                return new[] { ("-Italic", false, false), ("-Oblique", false, false), ("i", false, false), ("", false, true), ("-Regular", false, true) };
            }

            return new[] { ("", false, false), ("-Regular", false, false) };
        }

        private static Dictionary<string, string> FindFontFiles()
        {
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var folders = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
            foreach (var folder in folders.Where(folder => !string.IsNullOrEmpty(folder) && Directory.Exists(folder)))
            {
                foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (!files.ContainsKey(name))
                    {
                        files[name] = file;
                    }
                }
            }

            return files;
        }
    }
}
