using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Utils;
using UiPath.Project;

namespace UiPath.CommandLine.Core.Json
{
    public static class ProjectJson
    {
        /// <summary>
        /// The pattern is unanchored, so a name like "lib/net45/project.json" matches wherever it
        /// sits in the entry path.
        /// </summary>
        private const string RegexProjectJson = "lib\\/net[^\\/]*\\/project.json";

        public static bool Read(string path, out ProjectModel projectModel, out string[] errors)
        {
            var errorsList = new List<string>();

            // A missing file or invalid JSON throws from here rather than being added to the error
            // list.
            var projectJsonContent = File.ReadAllText(path);
            var projectJObject = JObject.Parse(projectJsonContent);

            string schemaVersionString = projectJObject.GetValue("schemaVersion")?.Value<string>();
            string studioVersionString = projectJObject.GetValue("studioVersion")?.Value<string>();
            string projectVersionString = projectJObject.GetValue("projectVersion")?.Value<string>();

            // A missing property yields a null string, which fails TryParse and is reported.
            // Version needs at least two parts: "4.0" parses, but "4" does not.
            if (!Version.TryParse(schemaVersionString, out var schemaVersion))
            {
                // The whole JSON document is embedded in the message, wrapped by WrapPii.
                errorsList.Add($"schemaVersion property does not exist or is invalid: {schemaVersionString}, in {projectJObject.ToString().WrapPii()}");
            }

            if (!Version.TryParse(studioVersionString, out var studioVersion))
            {
                errorsList.Add($"studioVersion property does not exist or is invalid: {studioVersionString}, in {projectJObject.ToString().WrapPii()}");
            }

            if (!ProjectVersion.TryParse(projectVersionString, out var projectVersion))
            {
                errorsList.Add($"projectVersion property does not exist or is invalid: {projectVersionString}, in {projectJObject.ToString().WrapPii()}");
            }

            // The model is built even when errors were found, so callers should check the return
            // value before trusting the versions.
            projectModel = new ProjectModel
            {
                ProjectVersion = projectVersion,
                SchemaVersion = schemaVersion,
                StudioVersion = studioVersion,
                ProjectJObject = projectJObject
            };
            errors = errorsList.ToArray();

            return errors.Length == 0;
        }

        public static async Task<JObject> ReadFromPackage(string packagePath)
        {
            using var archive = ZipFile.OpenRead(packagePath);
            // Only the first matching entry is used; with none, null is returned instead of an
            // exception.
            var entry = archive.Entries.FirstOrDefault(e => Regex.Match(e.FullName.ToLowerInvariant(), RegexProjectJson).Success);
            if (entry == null)
            {
                return null;
            }

            await using var projectJsonStream = entry.Open();
            using var projectJsonReader = new StreamReader(projectJsonStream);
            var projectJsonContent = await projectJsonReader.ReadToEndAsync();
            return JObject.Parse(projectJsonContent);
        }

        public static async Task WriteInPackage(string packagePath, JObject jObject)
        {
            // Callers should expect a silent return, not an error, when no entry matches.
            using var archive = ZipFile.Open(packagePath, ZipArchiveMode.Update);
            var entry = archive.Entries.FirstOrDefault(e => Regex.Match(e.FullName.ToLowerInvariant(), RegexProjectJson).Success);
            if (entry == null)
            {
                return;
            }

            await using var projectJsonStream = entry.Open();
            // Truncating first stops shorter new content from leaving old trailing bytes in the
            // entry.
            projectJsonStream.SetLength(0);
            // Using-declarations dispose in reverse order: writer, then stream, then archive. This
            // flushes the text into the entry before the archive is saved.
            await using var projectJsonWriter = new StreamWriter(projectJsonStream);
            var projectJsonContent = jObject.ToString();
            await projectJsonWriter.WriteAsync(projectJsonContent);
        }
    }
}
