/*
 * Reads a zip package of templates, a document taxonomy, settings and optional original files,
 * checks it against the current taxonomy and template storage, and then merges it in.
 * PrepareToImport is the read-only pass: it checks the required entries and the version, then
 * works out each doc type's field and column differences, a create-or-overwrite decision for each
 * template, and the settings to apply. On the first problem it returns an ImportPackage marked
 * invalid, with a localized message. Import takes a valid package from that pass, reopens the same
 * zip path, reloads and saves the merged taxonomy, writes the templates and finally merges the
 * settings. Every zip entry lookup uses the same slash normalization and case-insensitive name
 * match.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Taxonomy;
using DocumentTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;
using DocumentType = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType;
using Field = UiPath.DocumentProcessing.Contracts.Taxonomy.Field;
using DocumentGroup = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentGroup;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Utils;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using Resources = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    /// <summary>
    /// Service for importing templates from a zip file created by an Export operation.
    /// </summary>
    internal class ImportService
    {
        /// <summary>
        /// Template storage. Prepare reads the existing templates from it, and Import creates,
        /// updates, deletes and validates templates and reads and saves settings through it.
        /// </summary>
        private readonly IFormTemplatesStorage _storage;
        /// <summary>
        /// Source and sink of the main taxonomy. It is loaded in both passes, and only Import saves
        /// it back.
        /// </summary>
        private readonly IFileTaxonomyProvider _taxonomyProvider;

        public ImportService(IFormTemplatesStorage storage, IFileTaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(storage, nameof(storage));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _storage = storage;
            _taxonomyProvider = taxonomyProvider;
        }

        /// <summary>
        /// Reads the export package zip file and checks what will it take to import this package into the existing
        /// template storage.
        /// </summary>
        /// <param name="zipFile">The export package should be Zip encoded.</param>
        /// <param name="cancellationToken">The operation cancellation token.</param>
        /// <exception cref="ArgumentException">Thrown if <paramref name="zipFile"/> is either an <see cref="string.Empty"/>
        /// or null.</exception>
        /// <returns>Information about how to import the zip package.</returns>
        public async Task<ImportPackage> PrepareToImport(string zipFile, CancellationToken cancellationToken)
        {
            // Only the path argument is checked up front. A file that does not exist or is not a
            // zip fails in the FileStream or ZipArchive constructor below, as an exception rather
            // than an invalid package.
            Check.NotEmpty(zipFile, nameof(zipFile));

            // Existing templates are read once, before the archive is opened. Each template's
            // CreateNew or Overwrite decision in PrepareTemplateImport is based on this snapshot.
            var existingTemplates = await _storage.GetTemplatesAsync().ConfigureAwait(false);

            using (var zipStream = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
            {
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
                {
                    // Runs first, so VersionInfo.txt and taxonomy.json are known to exist before
                    // GetFileContent reads them. Otherwise GetFileStreamFromZip's Single call
                    // would throw instead of returning a localized error.
                    if (!IsArchiveFormatValid(archive, out var localizedError))
                    {
                        return ImportPackage.Invalid(zipFile, localizedError);
                    }

                    // The package version must not be newer than 1.1. For example, "1.0" and "1.1"
                    // pass, while "1.2" and "2.0" make the package invalid.
                    if (!IsVersionSupported(GetFileContent(archive, "VersionInfo.txt"), "1.1"))
                    {
                        return ImportPackage.Invalid(zipFile, Resources.Import_VersionNotSupported);
                    }

                    // Get the existing taxonomy from the main storage. This taxonomy contains the default system
                    // doc type and any doc types that were imported in previous import operations.
                    var mainTaxonomy = TaxonomyModelMapper.Map(
                        await _taxonomyProvider.LoadDocumentTaxonomyAsync(cancellationToken).ConfigureAwait(false));

                    // The taxonomy is resolved before templates and settings, because both of
                    // those steps look up their doc type ids in the returned list.
                    var docTypes = PrepareTaxonomyImport(mainTaxonomy, archive, out localizedError);
                    if (!string.IsNullOrEmpty(localizedError))
                    {
                        return ImportPackage.Invalid(zipFile, localizedError);
                    }

                    // Every template's doc type must appear in docTypes, which holds one entry for
                    // each doc type listed in the package's taxonomy.json, whether it is new or
                    // reused.
                    var templates = PrepareTemplateImport(existingTemplates, archive, docTypes, out localizedError);
                    // If there was an import problem with any of the templates, then the whole import is invalidated.
                    if (!string.IsNullOrEmpty(localizedError))
                    {
                        return ImportPackage.Invalid(zipFile, localizedError);
                    }

                    // Settings are optional. A package without settings.json yields empty settings
                    // and no error.
                    var templateSettings = PrepareSettingsForImport(archive, docTypes, out localizedError);
                    // If there was an import problem with the settings, then the whole import is invalidated.
                    if (!string.IsNullOrEmpty(localizedError))
                    {
                        return ImportPackage.Invalid(zipFile, localizedError);
                    }

                    // The zip path is stored in the package because Import reopens the archive
                    // from it to read template original files.
                    return ImportPackage.Valid(zipFile, docTypes, templates, templateSettings);
                }
            }
        }

        /// <summary>
        /// The only checks here are that taxonomy.json and VersionInfo.txt exist, using the
        /// normalized, case-insensitive lookup. The error names the first required file that is
        /// missing, in array order.
        /// </summary>
        private bool IsArchiveFormatValid(ZipArchive archive, out string localizedError)
        {
            var requiredFiles = new[]
            {
                "taxonomy.json",
                "VersionInfo.txt",
            };

            foreach (var requiredFile in requiredFiles)
            {
                if (IsFileMissing(archive, requiredFile))
                {
                    localizedError = string.Format(Resources.Import_MissingFile, requiredFile);
                    return false;
                }
            }

            localizedError = string.Empty;
            return true;
        }

        /// <summary>
        /// Each settings entry's doc type must be found in docTypes; otherwise the whole settings
        /// import fails with a localized error and empty settings. Any deserialization exception
        /// becomes a corrupt-file error for settings.json.
        /// </summary>
        private static TemplateSettings PrepareSettingsForImport(ZipArchive archive, IReadOnlyList<DocumentTypeToImport> docTypes,
            out string localizedError)
        {
            if (IsFileMissing(archive, "settings.json"))
            {
                localizedError = string.Empty;
                return TemplateSettings.Empty;
            }

            TemplateSettings settings;
            try
            {
                settings = JsonConvert.DeserializeObject<TemplateSettings>(
                    GetFileContent(archive, "settings.json"));
            }
            catch
            {
                localizedError = string.Format(Resources.Import_CorruptFile, "settings.json");
                return TemplateSettings.Empty;
            }

            var docTypeSettingsToImport = new List<DocTypeSettings>();
            // Each setting is only checked, not changed, before being kept. The result holds the
            // same entries in package order.
            foreach (var setting in settings.DocTypeSettings)
            {
                // The imported doc type can either be an existing doctype or one to be imported. Either way, the package
                // will contain all the information about it, so it can be found in docTypes.
                var docEntry = docTypes.SingleOrDefault(t =>
                    string.Equals(t.ImportedDocumentType.DocumentTypeId, setting.DocumentTypeId));

                // Matching here is an exact, case-sensitive id comparison. SingleOrDefault would
                // throw, not return null, if two entries in docTypes shared the id.
                if (docEntry == null)
                {
                    localizedError =
                        string.Format(Resources.Import_MissingDocTypeRequiredForSettings, setting.DocumentTypeId);
                    return TemplateSettings.Empty;
                }

                docTypeSettingsToImport.Add(setting);
            }

            localizedError = string.Empty;

            return new TemplateSettings(docTypeSettingsToImport.ToArray());
        }

        /// <summary>
        /// Builds one TemplateToImport for each template entry in the archive, in entry order. The
        /// first corrupt template JSON, corrupt DOM file or unknown doc type stops the loop and
        /// returns an empty list with the error set.
        /// </summary>
        private IReadOnlyList<TemplateToImport> PrepareTemplateImport(
            ImmutableArray<FormTemplate> existingTemplates, ZipArchive archive, IReadOnlyList<DocumentTypeToImport> docTypes, out string localizedError)
        {
            var templates = new List<TemplateToImport>();

            foreach (var templateFile in GetTemplateFiles(archive))
            {
                FormTemplate newTemplate;
                // Read before the try, so a failure to read the entry itself propagates as an
                // exception instead of being reported as a corrupt file.
                var fileContent = GetFileContent(archive, templateFile);

                try
                {
                    newTemplate = JsonConvert.DeserializeObject<FormTemplate>(fileContent);
                }
                catch
                {
                    localizedError = string.Format(Resources.Import_CorruptFile, templateFile);
                    return Array.Empty<TemplateToImport>();
                }

                // A template might not have the original files, in which case its imported without them.
                var (origDocFile, origDomFile, origTextFile) = GetOriginalFilesPaths(archive, templateFile, newTemplate);

                // Only the DOM file's content is checked, by deserializing it as a Document. The
                // original document and raw text files are only checked for existence in
                // GetOriginalFilesPaths.
                if (!string.IsNullOrEmpty(origDomFile) && !IsDomValid(archive, origDomFile))
                {
                    localizedError = string.Format(Resources.Import_CorruptFile, origDomFile);
                    return Array.Empty<TemplateToImport>();
                }

                // The doc type is matched by id ignoring case, against the imported doc types
                // rather than the main taxonomy. A template whose doc type exists only in the main
                // storage is therefore rejected.
                var templateDoctype = docTypes.FirstOrDefault(t =>
                    string.Equals(t.ImportedDocumentType.DocumentTypeId, newTemplate.DocumentTypeId, StringComparison.OrdinalIgnoreCase));

                if (templateDoctype == null)
                {
                    localizedError = string.Format(Resources.Import_MissingDocTypeRequiredForTemplate,
                        newTemplate.DocumentTypeId, newTemplate.FormName);
                    return Array.Empty<TemplateToImport>();
                }

                // Compared by FormId, ignoring case, with the snapshot read at the start of
                // PrepareToImport. For example, an incoming "INV-1" matches an existing "inv-1"
                // and is marked Overwrite.
                var existingTemplate = existingTemplates.FirstOrDefault(t =>
                    string.Equals(t.FormId, newTemplate.FormId, StringComparison.OrdinalIgnoreCase));

                var operation = existingTemplate == null
                    ? TemplateImportOperation.CreateNew
                    : TemplateImportOperation.Overwrite;

                var template = new TemplateToImport(origDocFile, origDomFile, origTextFile, existingTemplate, newTemplate, operation);
                templates.Add(template);
            }

            localizedError = string.Empty;
            return templates;
        }

        /// <summary>
        /// Deserializing and discarding the result is the whole check. Any exception, including a
        /// failed read of the entry, counts as invalid.
        /// </summary>
        private static bool IsDomValid(ZipArchive archive, string originalDomFileName)
        {
            try
            {
                JsonConvert.DeserializeObject<Document>(GetFileContent(archive, originalDomFileName));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The three original-file paths are built from the template and the directory of its JSON
        /// entry, so the files are expected next to the template inside the archive. Any path with
        /// no matching entry comes back as string.Empty, which later marks that file as absent.
        /// </summary>
        private (string origDocFile, string origDomFile, string origTextFile) GetOriginalFilesPaths(ZipArchive archive,
            string templateFilePath, FormTemplate newTemplate)
        {
            var templateRelDir = Path.GetDirectoryName(templateFilePath);
            string origDocFile = ImportExportConventions.GetOriginalDocumentFileName(newTemplate, templateRelDir);
            string origDomFile = ImportExportConventions.GetOriginalDomFileName(newTemplate, templateRelDir);
            string origTextFile = ImportExportConventions.GetOriginalRawTextFileName(newTemplate, templateRelDir);

            // A template might not have the original files, in which case its imported without them.
            if (IsFileMissing(archive, origDocFile))
            {
                origDocFile = string.Empty;
            }

            if (IsFileMissing(archive, origDomFile))
            {
                origDomFile = string.Empty;
            }

            if (IsFileMissing(archive, origTextFile))
            {
                origTextFile = string.Empty;
            }

            return (origDocFile, origDomFile, origTextFile);
        }

        /// <summary>
        /// Produces one DocumentTypeToImport for each doc type in the package's taxonomy.json. New
        /// doc types are marked CreateNew. Doc types whose id already exists in the main taxonomy,
        /// ignoring case, are marked ReuseExisting and get their field and column differences
        /// computed in both directions.
        /// </summary>
        private IReadOnlyList<DocumentTypeToImport> PrepareTaxonomyImport(DocumentTaxonomy existingTaxonomy,
            ZipArchive archive, out string localizedError)
        {
            DocumentTaxonomy taxonomyToImport;

            try
            {
                taxonomyToImport =
                    DocumentTaxonomy.Deserialize(GetFileContent(archive, "taxonomy.json"));
            }
            catch
            {
                localizedError = string.Format(Resources.Import_CorruptFile, "taxonomy.json");
                return Array.Empty<DocumentTypeToImport>();
            }

            var docTypes = new List<DocumentTypeToImport>();
            foreach (var importedDocType in taxonomyToImport.DocumentTypes)
            {
                // These lists stay empty for a CreateNew doc type, because the comparison below
                // runs only for a doc type that already exists.
                var docFieldsToCreate = new List<Field>();
                var docColumnsToCreate = new List<ColumnFieldInfo>();

                var docFieldsToDuplicate = new List<Field>();
                var docColumnsToDuplicate = new List<ColumnFieldInfo>();

                var existingDocType = existingTaxonomy.DocumentTypes.FirstOrDefault(t =>
                    string.Equals(t.DocumentTypeId, importedDocType.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
                var operation = existingDocType == null
                    ? DocTypeImportOperation.CreateNew
                    : DocTypeImportOperation.ReuseExisting;

                if (existingDocType != null)
                {
                    (docFieldsToCreate, docColumnsToCreate, localizedError) =
                        CompareFields(importedDocType.Fields, existingDocType.Fields);

                    (docFieldsToDuplicate, docColumnsToDuplicate, localizedError) =
                        CompareFields(existingDocType.Fields, importedDocType.Fields);

                    // An incompatible table or value field pair aborts the whole taxonomy
                    // preparation, and the package becomes invalid.
                    if (!string.IsNullOrEmpty(localizedError))
                    {
                        return Array.Empty<DocumentTypeToImport>();
                    }
                }

                // We record all the differences between the imported doc type and the existing doc type. If we are creating
                // a new doc type, then all the fields in this doc type will be listed.
                docTypes.Add(new DocumentTypeToImport(existingDocType, importedDocType, operation,
                    docFieldsToCreate, docColumnsToCreate, docFieldsToDuplicate, docColumnsToDuplicate));
            }

            localizedError = string.Empty;
            return docTypes;
        }

        /// <summary>
        /// Returns the fields of A that have no field with the same id in B, and the columns of A's
        /// fields that are missing from B's matching field. For example, with A = {x, t(c1, c2)}
        /// and B = {t(c1)}, the result is fields [x] and columns [(t, c2)]. Field ids are compared
        /// case-sensitively, column ids ignoring case.
        /// </summary>
        private static (List<Field> DuplicatedFields, List<ColumnFieldInfo> DuplicatedColumns, string LocalizedError) CompareFields(Field[] collectionA, Field[] collectionB)
        {
            var docFieldsToDuplicate = new List<Field>();
            var docColumnsToDuplicate = new List<ColumnFieldInfo>();
            foreach (var fieldInA in collectionA)
            {
                var correspondingFieldInB = collectionB.FirstOrDefault(f => string.Equals(f.FieldId, fieldInA.FieldId));

                // Field in A doesn't exist in B.
                if (correspondingFieldInB == null)
                {
                    // All of field A should be added as a duplicate field in B, since it doesn't exist there.
                    docFieldsToDuplicate.Add(fieldInA);
                    // A field that is missing entirely is taken as a whole, so its components are
                    // not also listed as missing columns.
                    continue;
                }

                // Check if the fields are compatible: one field is a table, and the other is a "value" field.
                // We can't duplicate such fields because we would likely lose all the data that exists in one field,
                // and wouldn't be able to compare data between documents at that field.
                if (correspondingFieldInB.Type == FieldType.Table && fieldInA.Type != FieldType.Table ||
                    (correspondingFieldInB.Type != FieldType.Table && fieldInA.Type == FieldType.Table))
                {
                    // On a table versus non-table mismatch, the lists built so far are discarded
                    // and only the error is returned.
                    var localizedError = string.Format(Resources.DocumentTypeHasIncompatibleTypes, fieldInA.FieldId, fieldInA.FieldName);
                    return (new List<Field>(), new List<ColumnFieldInfo>(), localizedError);
                }

                // Both field A and field B exists, but B might be missing some columns, which have to be checked.
                foreach (var componentInA in fieldInA.Components)
                {
                    var correspondingComponentInB =
                        (correspondingFieldInB.Components).FirstOrDefault(c => string.Equals(c.FieldId, componentInA.FieldId, StringComparison.OrdinalIgnoreCase));
                    // Column from table in A doesn't exist in B.
                    if (correspondingComponentInB == null)
                    {
                        // The column needs to be created in table B.
                        docColumnsToDuplicate.Add(new ColumnFieldInfo(fieldInA, componentInA));
                    }
                }
            }

            return (docFieldsToDuplicate, docColumnsToDuplicate, string.Empty);
        }

        /// <summary>
        /// Applies a package from PrepareToImport. It validates the template storage paths, reloads
        /// and merges the taxonomy, writes the templates, then merges the settings. The order
        /// matters: templates are written only after the taxonomy holds their doc types, and a
        /// failure partway leaves earlier steps already saved.
        /// </summary>
        public async Task Import(ImportPackage importPackage, bool importOriginalFiles,
            CancellationToken cancellationToken)
        {
            Check.NotNull(importPackage, nameof(importPackage));
            // An invalid package can have empty lists or only partially prepared data, so it is
            // refused outright.
            Check.Condition(importPackage.IsValid, "If an ImportPackage hasn't been validated then it shouldn't be imported");

            // Path validation runs before anything is written, so a template rejected by storage
            // stops the import before the taxonomy is saved.
            ValidateTemplatePaths(importPackage.Templates);

            // always re-load in case user went to doctype editor in between.
            var taxonomy = TaxonomyModelMapper.Map(
                await _taxonomyProvider.LoadDocumentTaxonomyAsync(cancellationToken).ConfigureAwait(false));

            // This mutates the reloaded taxonomy object, replacing its DocumentTypes with the
            // merged list. ImportTemplates below checks doc types against that same object.
            ImportTaxonomy(importPackage, taxonomy);
            await ImportTemplates(importPackage, importOriginalFiles, taxonomy).ConfigureAwait(false);
            // Settings go last. A template failure earlier leaves the settings unchanged.
            ImportSettings(importPackage);
        }

        private void ValidateTemplatePaths(IReadOnlyList<TemplateToImport> importPackageTemplates)
        {
            foreach (var entry in importPackageTemplates)
            {
                _storage.ValidateTemplateStorageLocations(entry.ImportedTemplate);
            }
        }

        /// <summary>
        /// Every template's doc type is checked against the merged taxonomy before the archive is
        /// opened. New templates are then created before existing ones are overwritten.
        /// </summary>
        private async Task ImportTemplates(ImportPackage importPackage, bool importOriginalFiles, DocumentTaxonomy taxonomy)
        {
            foreach (var template in importPackage.Templates)
            {
                if (!taxonomy.DocumentTypes.Any(d => string.Equals(d.DocumentTypeId, template.ImportedTemplate.DocumentTypeId, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException(
                        $"Missing doctype {template.ImportedTemplate.DocumentTypeId}. Can't import template {template.ImportedTemplate.FormName}");
                }
            }

            // Import the templates.
            using (var zipStream = new FileStream(importPackage.ZipFile, FileMode.Open, FileAccess.Read))
            {
                // Open the zip file.
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
                {
                    // Create new templates.
                    foreach (var template in importPackage.Templates.Where(t => t.Operation == TemplateImportOperation.CreateNew))
                    {
                        // Re-checked against live storage, because templates may have been added
                        // since PrepareToImport took its snapshot.
                        if ((await _storage.GetTemplate(template.ImportedTemplate.FormId).ConfigureAwait(false)) != null)
                        {
                            throw new InvalidOperationException(
                                $"Template {template.ImportedTemplate.FormId} ({template.ImportedTemplate.FormName}) already exists.");
                        }

                        // If original files info missing or should not be imported, create template without them.
                        if (!importOriginalFiles || AreOriginalFilesMissing(template, archive))
                        {
                            // Create the template without the original files.
                            await _storage.CreateTemplate(template.ImportedTemplate).ConfigureAwait(false);
                        }
                        else
                        {
                            // Only reached when original files are wanted and all three are in the
                            // archive.
                            await CreateTemplateWithOriginalFiles(archive, template);
                        }
                    }

                    // Overwrite existing templates.
                    foreach (var template in importPackage.Templates.Where(t =>
                        t.Operation == TemplateImportOperation.Overwrite))
                    {
                        // An Overwrite target that has been deleted since preparation stops the
                        // import at this template. Templates handled earlier are kept.
                        if ((await _storage.GetTemplate(template.ImportedTemplate.FormId).ConfigureAwait(false)) == null)
                        {
                            throw new InvalidOperationException(
                                $"Template {template.ImportedTemplate.FormId} ({template.ImportedTemplate.FormName}) is missing.");
                        }

                        // If original files info     missing or should not be imported, update template without them.
                        if (!importOriginalFiles || AreOriginalFilesMissing(template, archive))
                        {
                            // Without original files, the template is updated in place and the
                            // stored original files are left to the storage's update behavior.
                            await _storage.UpdateTemplate(template.ImportedTemplate).ConfigureAwait(false);
                        }
                        else
                        {
                            // Current storage implementation (28.2.2020) has 2 methods for template updates, but both delete 
                            // (or make unavailable) relevant document, dom, and raw text files stored for that template before 
                            // creating new ones. However, storage might update those files with .old extensions leaving 
                            // additional files lying around for a template, so we delete the original template completely 
                            // and migrate it in its full state.
                            await _storage.DeleteTemplate(template.OriginalTemplate.FormId);
                            // The template is recreated from the package, together with its
                            // original files, after the stored template has been removed.
                            await CreateTemplateWithOriginalFiles(archive, template);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the original document entry as a stream and parses the DOM and raw text from the
        /// archive. It hands all of them to storage in one call. The zip stream is disposed only
        /// after storage has finished reading it.
        /// </summary>
        private async Task CreateTemplateWithOriginalFiles(ZipArchive archive, TemplateToImport template)
        {
            using (var origFileStream = GetFileStreamFromZip(archive, template.OriginalDocumentFileName))
            {
                var originalDom =
                    Document.Deserialize(GetFileContent(archive, template.OriginalDomFileName));

                var rawText = GetFileContent(archive, template.OriginalRawTextFileName);

                await _storage.CreateTemplate(template.ImportedTemplate, origFileStream, originalDom, rawText)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Starts from the reloaded doc types, appends each CreateNew doc type, and extends each
        /// ReuseExisting doc type with its missing fields and columns. It saves the whole taxonomy
        /// once at the end. Any conflict throws before the save, leaving stored data as it was
        /// apart from in-memory group changes.
        /// </summary>
        private void ImportTaxonomy(ImportPackage importPackage, DocumentTaxonomy existingTaxonomy)
        {
            // A new list over the same doc type objects. Field edits below therefore change
            // objects that the reloaded taxonomy also holds.
            var mergedTaxonomy = new List<DocumentType>(existingTaxonomy.DocumentTypes);

            // Merge and save taxonomy changes.
            foreach (var docType in importPackage.DocumentTypes.Where(
                    d => d.Operation == DocTypeImportOperation.CreateNew)
                .Select(d => d.ImportedDocumentType))
            {
                // Detects a doc type created with the same id since preparation, because CreateNew
                // was decided against an older taxonomy load.
                if (existingTaxonomy.DocumentTypes.Any(d =>
                    string.Equals(d.DocumentTypeId, docType.DocumentTypeId, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException($"Doctype {docType.DocumentTypeId} already exists.");
                }

                // A new doc type can name a group or category that the main taxonomy lacks. They
                // are added before the doc type joins.
                EnsureGroupAndCategoryExist(existingTaxonomy, docType.Group, docType.Category);

                mergedTaxonomy.Add(docType);
            }

            foreach (var docTypeInfo in importPackage.DocumentTypes.Where(d => d.Operation == DocTypeImportOperation.ReuseExisting))
            {
                // Looked up in the merged list, which at this point still holds the same objects
                // as the reloaded taxonomy plus the new doc types.
                var existingDocType = mergedTaxonomy.FirstOrDefault(d =>
                    string.Equals(d.DocumentTypeId, docTypeInfo.OriginalDocumentType.DocumentTypeId,
                        StringComparison.OrdinalIgnoreCase));

                if (existingDocType == null)
                {
                    throw new InvalidOperationException(
                        $"Doctype {docTypeInfo.OriginalDocumentType.DocumentTypeId} is missing.");
                }

                // Enumerable.Union keeps the existing fields first, then appends the package's new
                // fields, skipping any it treats as equal to one already present.
                existingDocType.Fields = existingDocType.Fields.Union(docTypeInfo.FieldsToCreateInTaxonomy)
                    .ToArray();

                foreach (var columnToCreate in docTypeInfo.ColumnsToCreateInTaxonomy)
                {
                    // The parent table is looked up after the union above, so a column can go into
                    // a table field that this same import has just added.
                    var table = existingDocType.Fields.FirstOrDefault(f =>
                        string.Equals(f.FieldId, columnToCreate.ParentTable.FieldId,
                            StringComparison.OrdinalIgnoreCase));

                    if (table == null)
                    {
                        throw new InvalidOperationException(
                            $"Missing table {columnToCreate.ParentTable.FieldId}. Was supposed to add a column to it.");
                    }

                    // Components is replaced with a new, larger array rather than modified in
                    // place.
                    table.Components = ArrayUtils.CreateNewArrayAndAdd(table.Components, columnToCreate.Column);
                }
            }

            // Written back onto the loaded taxonomy, so ImportTemplates sees the merged doc types
            // on the object it receives.
            existingTaxonomy.DocumentTypes = mergedTaxonomy.ToArray();
            _taxonomyProvider.SaveTaxonomy(TaxonomyContractMapper.Map(existingTaxonomy));
        }

        /// <summary>
        /// Merges per-doc-type settings by id, ignoring case. A package entry replaces the stored
        /// entry with the same id, and other entries are appended. For example, stored {A, B} plus
        /// package {b, C} saves {A, b, C}.
        /// </summary>
        private void ImportSettings(ImportPackage importPackage)
        {
            var mainSetting = _storage.GetSettings();
            var docTypeSettingsFromMain = mainSetting.DocTypeSettings.ToList();

            foreach (var setting in importPackage.Settings.DocTypeSettings)
            {
                var existingDocTypeSetting = mainSetting.DocTypeSettings
                    .FirstOrDefault(d => string.Equals(d.DocumentTypeId, setting.DocumentTypeId,
                        StringComparison.OrdinalIgnoreCase));

                if (existingDocTypeSetting == null)
                {
                    docTypeSettingsFromMain.Add(setting);
                }
                else
                {
                    // Found by reference in the copied list, which holds the same entries as
                    // mainSetting.DocTypeSettings, so the replacement keeps the stored entry's
                    // position.
                    var indx = docTypeSettingsFromMain
                        .FindIndex(s => s == existingDocTypeSetting);

                    docTypeSettingsFromMain[indx] = setting;
                }
            }

            _storage.SaveSettings(new TemplateSettings(docTypeSettingsFromMain.ToArray()));
        }

        /// <summary>
        /// Archive entries may use either slash style, and names are matched ignoring case. For
        /// example, "Tmpl\\Doc.pdf" finds an entry named "tmpl/doc.pdf".
        /// </summary>
        private static bool IsFileMissing(ZipArchive archive, string filePath)
        {
            var normalizedPath = NormalizeZipEntryPath(filePath);

            return !archive.Entries.Any(e =>
                string.Equals(NormalizeZipEntryPath(e.FullName), normalizedPath, StringComparison.OrdinalIgnoreCase));
        }

        private static string NormalizeZipEntryPath(string filePath)
        {
            return filePath.Replace("\\", "/");
        }

        /// <summary>
        /// True if any of the three original files cannot be found in the archive. The template is
        /// then imported without any of them, never with only some.
        /// </summary>
        private static bool AreOriginalFilesMissing(TemplateToImport template, ZipArchive archive)
        {
            string[] originalFiles = new []
            {
                template.OriginalDocumentFileName, template.OriginalDomFileName, template.OriginalRawTextFileName
            };

            foreach (var originalFile in originalFiles)
            {
                if (IsFileMissing(archive, originalFile))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the group with this single category if no group has the name, ignoring case.
        /// Otherwise it adds the category to the existing group if the group lacks it. For example,
        /// group "Finance" with categories ["Invoices"] and category "Receipts" becomes
        /// ["Invoices", "Receipts"].
        /// </summary>
        private static void EnsureGroupAndCategoryExist(DocumentTaxonomy taxonomy, string group, string category)
        {
            var existingGroup = taxonomy.Groups.FirstOrDefault(g =>
                string.Equals(g.Name, group, StringComparison.OrdinalIgnoreCase));

            // Doctype lists a group and category that don't exist, so they're added now.
            if (existingGroup == null)
            {
                existingGroup = new DocumentGroup { Name = group, Categories = new[] { category }, };
                taxonomy.Groups = ArrayUtils.CreateNewArrayAndAdd(taxonomy.Groups, existingGroup);
            }
            else if (!existingGroup.Categories.Contains(category, StringComparer.OrdinalIgnoreCase))
            {
                existingGroup.Categories = ArrayUtils.CreateNewArrayAndAdd(existingGroup.Categories, category);
            }
        }

        /// <summary>
        /// Template entries are picked by the shared naming convention applied to full entry names,
        /// and are returned in archive entry order.
        /// </summary>
        private string[] GetTemplateFiles(ZipArchive archive)
        {
            return archive.Entries.Select(e => e.FullName).Where(ImportExportConventions.IsTemplateFile).ToArray();
        }

        /// <summary>
        /// Compares major, then minor, as integers. Both strings need at least two dot-separated
        /// numeric parts, or Split or int.Parse throws, and any further parts are ignored. For
        /// example, "1.10" against "1.1" gives minor 10 &gt; 1, so it is not supported.
        /// </summary>
        public static bool IsVersionSupported(string version, string maximumSupportedVersion = "1.1")
        {
            Check.NotEmpty(version, nameof(version));

            var parts = maximumSupportedVersion.Split('.');
            var maxMajorSupported = int.Parse(parts[0]);
            var maxMinorSupported = int.Parse(parts[1]);

            parts = version.Split('.');
            var incomingMajor = int.Parse(parts[0]);
            var incomingMinor = int.Parse(parts[1]);

            return !(incomingMajor > maxMajorSupported ||
                     incomingMajor == maxMajorSupported && incomingMinor > maxMinorSupported);
        }

        /// <summary>
        /// Exactly one entry must match after normalization, or Single throws. The caller owns and
        /// disposes the returned stream.
        /// </summary>
        private static Stream GetFileStreamFromZip(ZipArchive archive, string fileName)
        {
            var normalizedPath = NormalizeZipEntryPath(fileName);
            return archive.Entries.Single(e =>
                string.Equals(NormalizeZipEntryPath(e.FullName), normalizedPath, StringComparison.OrdinalIgnoreCase)).Open();
        }

        /// <summary>
        /// Reads the whole entry as text. StreamReader's default is UTF-8 with detection of a byte
        /// order mark.
        /// </summary>
        private static string GetFileContent(ZipArchive archive, string fileName)
        {
            using (var fileStream = GetFileStreamFromZip(archive, fileName))
            {
                using (var reader = new StreamReader(fileStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
