/*
 * Keeps per-activity custom themes and template copies under the user's Documents folder. Template
 * sources sit beside the installed assembly. The activity name lives in one static field that
 * SetActivity sets, and every public method throws until it is set. Themes are .utheme JSON files,
 * and names that would resolve outside the themes folder are refused. Templates are copied only
 * when the version.txt values of source and destination differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.Host.Local.Interface;

namespace UiPath.Form.Host.Local.JsBindingModules
{
    public static class FileModule
    {
        private const string ThemesFolderName = "Themes";
        private const string TemplatesFolderName = "Templates";
        private const string ThemesExt = ".utheme";

        private static string _activity { get; set; }

        public static void SetActivity(string activity)
        {
            _activity = activity;
        }

        public static async Task CopyTemplates()
        {
            // Because the method is async, this exception is stored in the returned task instead
            // of reaching the caller directly.
            if (string.IsNullOrEmpty(_activity))
                throw new Exception("Design Form: Copy Templates : Activity Name is not set.");

            await Task.Run(() =>
            {
                try
                {
                    string sourceTemplatesFolderPath = GetActivityTemplateLocation(_activity);
                    if (Directory.Exists(sourceTemplatesFolderPath))
                    {
                        string destinationTemplatesFolderPath = GetFolderLocation(_activity, TemplatesFolderName);
                        double sourceTemplatesFolderVersion = GetTemplateVersion(sourceTemplatesFolderPath);
                        // A missing destination folder counts as version 0.
                        double destinationTemplatesFolderVersion = 0;


                        if (!Directory.Exists(destinationTemplatesFolderPath))
                        {
                            Directory.CreateDirectory(destinationTemplatesFolderPath);
                        }
                        else
                        {
                            destinationTemplatesFolderVersion = GetTemplateVersion(destinationTemplatesFolderPath);
                        }

                        

                        // Any difference triggers a copy, including an older source. For example,
                        // source 2 and destination 1.5 copies, and so does source 1 with
                        // destination 2. Source 0 with a new destination copies nothing, though
                        // the folder is still created.
                        if (sourceTemplatesFolderVersion != destinationTemplatesFolderVersion)
                        {
                            foreach (string dirPath in Directory.GetFiles(sourceTemplatesFolderPath, "*.*", SearchOption.AllDirectories))
                            {
                                // Swapping the source root for the destination keeps the relative
                                // layout, e.g. src\a\b.json becomes dst\a\b.json. Subfolders are
                                // created first, and a hidden existing file is unhidden so it can
                                // be overwritten.
                                string destinationFilePath = dirPath.Replace(sourceTemplatesFolderPath, destinationTemplatesFolderPath);
                                Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
                                if (File.Exists(destinationFilePath))
                                {
                                    File.SetAttributes(destinationFilePath, File.GetAttributes(destinationFilePath) & ~FileAttributes.Hidden);
                                }
                                File.Copy(dirPath, destinationFilePath, true);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public static bool SaveTheme(string theme, string fileName)
        {
            if (string.IsNullOrEmpty(_activity))
                throw new Exception("Design Form: Save Theme : Activity Name is not set.");

            try
            {
                string destinationThemesFolderPath = GetFolderLocation(_activity, ThemesFolderName);
                // The extension is always appended, so "blue" becomes blue.utheme.
                fileName += ThemesExt;

                string themeFilePath = Path.GetFullPath(Path.Combine(destinationThemesFolderPath, fileName));
                // A name such as "..\\x" resolves outside the themes folder and returns false
                // without touching any file.
                if (!IsInsideFolder(destinationThemesFolderPath, themeFilePath))
                {
                    return false;
                }

                if (!Directory.Exists(destinationThemesFolderPath))
                {
                    Directory.CreateDirectory(destinationThemesFolderPath);
                }

                if (File.Exists(themeFilePath))
                {
                    File.Delete(themeFilePath);
                }
                // A blank theme still deletes the existing file, so saving whitespace acts as a
                // delete that returns true.
                if (!string.IsNullOrWhiteSpace(theme))
                {
                    File.WriteAllText(themeFilePath, theme);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeleteTheme(string fileName)
        {
            if (string.IsNullOrEmpty(_activity))
                throw new Exception("Design Form: Save Theme : Activity Name is not set.");

            try
            {
                string destinationThemesFolderPath = GetFolderLocation(_activity, ThemesFolderName);
                fileName += ThemesExt;

                if (!Directory.Exists(destinationThemesFolderPath))
                {
                    // No themes folder means false; a missing file inside an existing folder still
                    // returns true.
                    return false;
                }

                string themeFilePath = Path.GetFullPath(Path.Combine(destinationThemesFolderPath, fileName));
                if (!IsInsideFolder(destinationThemesFolderPath, themeFilePath))
                {
                    return false;
                }

                if (File.Exists(themeFilePath))
                {
                    File.Delete(themeFilePath);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static List<FormTheme> GetAvailableCustomThemes()
        {
            if (string.IsNullOrEmpty(_activity))
                throw new Exception("Design Form: Get Available CustomThemes : Activity Name is not set.");

            var themes = new List<FormTheme>();
            try
            {
                string destinationThemesFolderPath = GetFolderLocation(_activity, ThemesFolderName);

                if (!Directory.Exists(destinationThemesFolderPath))
                {
                    return themes;
                }

                // Only top-level files with the theme extension are read.
                foreach (string filePath in Directory.EnumerateFiles(destinationThemesFolderPath, "*" + ThemesExt))
                {
                    try
                    {
                        string theme = File.ReadAllText(filePath);
                        themes.Add(JsonConvert.DeserializeObject<FormTheme>(theme));
                    }
                    catch (Exception)
                    {
                    }
                }

                return themes;
            }
            catch (Exception)
            {
                return themes;
            }
        }

        private static string GetActivityTemplateLocation(string activity)
        {
            // Template sources live two folders above the assembly's own folder, under
            // content\UI\Templates, one subfolder per activity.
            string baseTemplatesPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(FormPresenter).Assembly.Location), "..\\..\\content\\UI\\Templates\\"));
            return Path.GetFullPath(Path.Combine(baseTemplatesPath, activity));
        }

        private static string GetFolderLocation(string activity, string folderType)
        {
            // The activity name is title-cased, so "my form" maps to a "My Form" folder, with
            // Themes or Templates beneath it.
            return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), @"UiPath\Activities\" + activity.ToTitleCase() + "\\" + folderType));
        }

        private static double GetTemplateVersion(string path)
        {
            double version = 0;
            string filePath = Path.GetFullPath(Path.Combine(path, "version.txt"));
            if (!File.Exists(filePath))
                return version;
            string versionValue = File.ReadAllText(filePath);
            // Reading the version also marks version.txt hidden. CopyTemplates therefore unhides
            // files before overwriting them.
            File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.Hidden);
            // Unparsable text leaves version at 0, which counts the same as a missing file.
            double.TryParse(versionValue, out version);
            return version;
        }

        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            // The trailing separator stops a sibling such as "Themes2" from matching "Themes"; the
            // comparison ignores case.
            string basePath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private static string ToTitleCase(this string title)
        {
            // Lowercasing first matters because ToTitleCase leaves all-uppercase words unchanged;
            // "MY FORM" thus also becomes "My Form".
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(title.ToLower());
        }
    }
}
