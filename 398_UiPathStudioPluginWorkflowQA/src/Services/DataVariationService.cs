/*
 * Imports, locates, reads and deletes data variation files for test cases. An import picks a JSON
 * or Excel source by file extension. AddDataVariation then either reuses a JSON file already
 * inside the destination or writes a .json file under the .variations folder, wraps failures in
 * RecoverableException and shows a success info bar. Other methods list the variation paths
 * referenced by project test cases, load a test case's variation as a DataTable, or read only the
 * first object of a JSON file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.DataVariation;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class DataVariationService : IDataVariationService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IInfoBarService _infoBarService;
        private readonly IExcelService _excelService;
        private const string DataVariationsFolderName = ".variations";

        public DataVariationService(
            IFileSystem fileSystem,
            IInfoBarService infoBarService,
            IExcelService excelService)
        {
            this._fileSystem = fileSystem;
            this._infoBarService = infoBarService;
            this._excelService = excelService;
        }

        public string ImportDataVariation(string dataVariationPath, string selectedSheet, string destinationDirectory)
        {
            IDataVariationSource source;
            // The extension check ignores case, so .JSON also counts; any other extension is
            // treated as an Excel workbook and read from selectedSheet.
            if (this._fileSystem.Path.GetExtension(dataVariationPath).Equals(
                ".json", StringComparison.OrdinalIgnoreCase))
            {
                source = new JsonDataVariationSource(this._fileSystem) { FilePath = dataVariationPath };
            }
            else
            {
                source = new ExcelDataVariationSource(this._fileSystem, this._excelService) { FilePath = dataVariationPath, SheetName = selectedSheet };
            }

            return this.AddDataVariation(source, destinationDirectory);
        }

        public string AddDataVariation(IDataVariationSource source, string destinationDirectory)
        {
            string path;
            try
            {
                // A JSON file already under the destination is used in place, so nothing is copied
                // and no second file appears.
                if (source.FileFormat == DataVariationFileFormat.Json && destinationDirectory.IsPathBaseOf(source.FilePath))
                {
                    path = source.FilePath;
                }
                else
                {
                    var exportName = source.GetPreferredExportFileName() + ".json";
                    var path2 = this._fileSystem.Path.Combine(destinationDirectory, DataVariationsFolderName, exportName);
                    // Example: destination C:\Proj and preferred name Data give
                    // C:\Proj\.variations\Data.json, which goes through
                    // GetUniquePathWithUnderscore before its folder is created and the file is
                    // written.
                    path = this._fileSystem.GetUniquePathWithUnderscore(path2);
                    this._fileSystem.Directory.CreateDirectory(this._fileSystem.Path.GetDirectoryName(path));

                    if (source.FileFormat == DataVariationFileFormat.Json)
                    {
                        this._fileSystem.File.Copy(source.FilePath, path);
                    }
                    else
                    {
                        // Non-JSON sources produce their own JSON text, which is written out; JSON
                        // sources are copied as they are.
                        var content = source.GetExportedContent();
                        this._fileSystem.File.WriteAllText(path, content);
                    }
                }
            }
            catch (ImportExcelException e)
            {
                // Excel import errors keep their own message, RecoverableException passes through
                // unchanged, and anything else is wrapped with the generic import message, so
                // every failure here surfaces as RecoverableException.
                throw new RecoverableException(e.Message, strings.ImportDataVariation_Error_Title, e);
            }
            catch (RecoverableException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RecoverableException(strings.ImportDataVariation_Error_Message, strings.ImportDataVariation_Error_Title, e);
            }

            // This point is reached only when the try block succeeded, so the info bar never
            // announces a failed import.
            this.DisplayImportNotification(source);
            // The returned path is relative to destinationDirectory, for example
            // .variations\Data.json for the example above.
            return path?.GetPathRelativeTo(destinationDirectory);
        }

        public void RemoveDataVariation(IWorkflowProjectModel project, string dataVariationPath)
        {
            // A file referenced as a data variation by any test case in the project is kept; only
            // unreferenced files are deleted, and delete failures are traced rather than thrown.
            var isPrb = this.GetAllKnownDataVariationFiles(project).Any(d => d.IsPathEqual(dataVariationPath));

            if (!isPrb)
            {
                try
                {
                    _fileSystem.File.Delete(dataVariationPath);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }

        public Dictionary<string, object> ExtractFirstVariationFromJson(string jsonPath)
        {   
            using (var fs = this._fileSystem.FileStream.New(jsonPath, FileMode.Open, FileAccess.Read))
            using (var sr = new StreamReader(fs))
            using (var jtr = new JsonTextReader(sr))
            {
                // Scans tokens until the first object start and loads just that object, so for
                // [{"a":1},{"a":2}] the result holds a=1; a file with no object yields null.
                while (jtr.Read())
                {
                    if (jtr.TokenType == JsonToken.StartObject)
                    {
                        var inputVariation = JObject.Load(jtr);
                        
                        return inputVariation.ToObject<Dictionary<string, object>>();
                    }
                }
            }

            return null;
        }

        public async Task<System.Data.DataTable> GetDataVariation(IProject project, TestCaseFileProjectItem testCaseFileProjectItem)
        {
            var dataVariationPath = this._fileSystem.Path.Combine(
                project?.Directory, 
                testCaseFileProjectItem.DataVariationFileName);

            // A missing variation file yields null instead of an exception; otherwise the JSON
            // text is parsed into a DataTable by Newtonsoft's DataTableConverter.
            if (!this._fileSystem.File.Exists(dataVariationPath))
            {
                return null;
            }

            var s = this._fileSystem.File.ReadAllText(dataVariationPath);

            return JsonConvert.DeserializeObject<System.Data.DataTable>(
                s,
                new JsonSerializerSettings{Converters = new JsonConverter[] { new DataTableConverter() } });
        }

        public IEnumerable<string> GetAllKnownDataVariationFiles(IWorkflowProjectModel project)
        {
            // Collects each test case's data variation path, skipping test cases without one and
            // repeated paths; a null project or file list gives null rather than an empty
            // sequence.
            return project?
                .GetAllFileInfo<TestCaseFileInfo>()?
                .Where(info => info.DataVariationFilePath != null)
                .Select(info => info.DataVariationFilePath)
                .Distinct();
        }

        private void DisplayImportNotification(IDataVariationSource source)
        {
            // The notification names the source file, not the copy written under .variations.
            var addedFile = this._fileSystem.Path.GetFileName(source.FilePath);
            this._infoBarService.ShowInfoBar(
                new InfoBarMessage(string.Format(strings.AddDataVariation_Success_Notification, addedFile),
                    autoClose: true));
        }
    }
}
