/*
 * Describes what a job runs: either a .xaml or .json workflow file, or a NuGet package identified
 * by id and version. The path constructor splits the path into directory, file name and extension,
 * and for .nupkg it parses the id and version out of the file name. The id-and-version constructor
 * sets no path. The private JsonConstructor lets Json.NET restore all six values. IsNugetPackage
 * is true whenever PackageId is set.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace UiPath.Models
{
    public class WorkflowFileInfo
    {
        [JsonConstructor]
        private WorkflowFileInfo(string packageId, string packageVersion, string directory,
            string fullPath, string extension, string fileName)
        {
            PackageId = packageId;
            PackageVersion = packageVersion;
            Directory = directory;
            FullPath = fullPath;
            Extension = extension;
            FileName = fileName;
        }

        public WorkflowFileInfo(string packageId, string packageVersion, string projectFolder = null)
        {
            PackageId = packageId ?? throw new ArgumentNullException(nameof(packageId));
            PackageVersion = packageVersion ?? throw new ArgumentNullException(nameof(packageVersion));
            // The project folder becomes Directory, and FullPath, FileName and Extension stay
            // null.
            Directory = projectFolder;
        }

        public WorkflowFileInfo(string workflowFile)
        {
            FullPath = workflowFile ?? throw new ArgumentNullException(nameof(workflowFile));
            Extension = Path.GetExtension(workflowFile);
            FileName = Path.GetFileName(workflowFile);
            Directory = Path.GetDirectoryName(workflowFile);
            // The extension match is case-sensitive, so "Main.XAML" falls to the default case and
            // throws.
            switch (Extension)
            {
                case ".xaml":
                case ".json":
                    break;

                case ".nupkg":
                    var indexVersion = Regex.Match(FileName, @"(\.([0-9])+){4}(\.nupkg)").Index;
                    // Index is 0 both when nothing matches and when the match starts the name, so
                    // both cases are rejected.
                    if (indexVersion < 1)
                        throw new ArgumentException("Invalid package name ~ " + FileName);
                    PackageId = FileName.Substring(0, indexVersion);
                    PackageVersion = Path.GetFileNameWithoutExtension(FileName)
                        .Substring(indexVersion + 1);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(workflowFile),
                        "Expecting a json, xaml or nupkg file, not " + workflowFile + ".");
            }
        }

        public bool IsXaml => Extension == ".xaml";
        public bool IsJson => Extension == ".json";
        public bool IsNugetPackage => PackageId != null;
        public string FullPath { get; }
        public string FileName { get; }
        public string Directory { get; }
        public string Extension { get; }
        public string PackageId { get; }
        public string PackageVersion { get; }

        /// <summary>
        /// This returns the path when one was given; otherwise it combines Directory, or an empty
        /// string, with "{id}.{version}.nupkg".
        /// </summary>
        public override string ToString() 
            => FullPath ?? Path.Combine(Directory ?? "", $"{PackageId}.{PackageVersion}.nupkg");
    }
}
