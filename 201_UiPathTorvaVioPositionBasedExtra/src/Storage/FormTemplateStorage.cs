/*
 * Keeps a list of form templates as one JSON array string on a persistence object, plus three
 * original files per template (source document, serialized DOM, raw text) in a folder tree under a
 * storage path. Every change to the template list reads the whole array, changes it and serializes
 * it back while holding a one-slot semaphore, so concurrent writers within one instance do not
 * lose updates; settings changes go through the same semaphore. Reads re-parse the stored JSON on
 * each call and drop tables that have no cells. The constructor copies files from an older folder
 * layout to the current one before the instance can be used.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.FileSystem;
using Check = UiPath.TorvaVio.Utils.Check;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    internal class FormTemplateStorage : IFormTemplatesStorage, IDisposable
    {
        /// <summary>
        /// Resolved against the process current directory when the stored path is relative, so the
        /// result depends on that directory at the time of the call.
        /// </summary>
        public string OriginalFilesStorageLocation => Path.GetFullPath(_originalFilesStoragePath);

        /// <summary>
        /// Uses the real disk; the other overload accepts any IFileSystem implementation instead.
        /// </summary>
        public FormTemplateStorage(string originalFilesStoragePath, string persistenceId, IFormTemplatesPersistenceObject persistenceObject) 
            : this(originalFilesStoragePath, persistenceId, persistenceObject, new FileSystem())
        {}

        public FormTemplateStorage(string originalFilesStoragePath, string persistenceId, IFormTemplatesPersistenceObject persistenceObject, IFileSystem fileSystem)
        {
            Check.NotNull(originalFilesStoragePath, nameof(originalFilesStoragePath));
            Check.NotNull(persistenceObject, nameof(persistenceObject));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotEmpty(persistenceId, nameof(persistenceId));
            _originalFilesStoragePath = originalFilesStoragePath;
            // Only the last five characters of the persistence id are kept as a folder segment;
            // for example "abcdefgh" becomes "defgh", while ids of five characters or fewer are
            // used whole.
            _persistenceId = persistenceId.Length > 5 ? persistenceId.Substring(persistenceId.Length - 5, 5) : persistenceId;
            _persistenceObject = persistenceObject;
            _semaphore = new SemaphoreSlim(1, 1);
            _fileSystem = fileSystem;

            // Migration reads templates through the persistence object and the file system, so
            // both fields must be assigned before this call.
            PerformMigrations();
        }

        public async System.Threading.Tasks.Task<FormTemplate> GetTemplate(string formId)
        {
            // The async wrapper completes synchronously, so this method does not yield before
            // returning.
            var templates = await GetTemplatesAsync().ConfigureAwait(false);
            // Matching ignores case; returns null when no template has this FormId.
            return templates.FirstOrDefault(t => string.Equals(t.FormId, formId, StringComparison.OrdinalIgnoreCase));
        }

        public bool AreTemplatesPresent()
        {
            // Unlike GetTemplates this skips the empty-table cleanup, since only whether any entry
            // exists matters.
            var templates = Deserialize(_persistenceObject.SerializedTemplates);
            return templates.Any();
        }
        
        public System.Threading.Tasks.Task<ImmutableArray<FormTemplate>> GetTemplatesAsync()
        {
            // All work runs on the calling thread; the returned task is already completed.
            return System.Threading.Tasks.Task.FromResult(GetTemplates());
        }

        public ImmutableArray<FormTemplate> GetTemplates()
        {
            var content = _persistenceObject.SerializedTemplates;
            var templates = Deserialize(content);
            // The stored JSON is parsed again on every call, so changes to returned templates are
            // only saved when passed to UpdateTemplate.
            return templates.Select( RemoveEmptyTables ).ToImmutableArray();
        }

        private static FormTemplate RemoveEmptyTables(FormTemplate template)
        {
            // Fast path: a null template, one without pages, or one whose pages all lack tables is
            // returned as the same instance.
            if (template == null || template.Pages.IsDefaultOrEmpty || template.Pages.All(p => p == null || p.Tables.IsDefaultOrEmpty))
            {
                return template;
            }

            ImmutableArray<PageTemplate>.Builder builder = ImmutableArray.CreateBuilder<PageTemplate>();
            foreach (var page in template.Pages)
            {
                // A page is kept as the same instance when none of its tables has empty cells;
                // null tables count as acceptable here.
                if (page == null || page.Tables.IsDefaultOrEmpty || page.Tables.All(t => t == null || !t.Cells.IsDefaultOrEmpty))
                {
                    builder.Add(page);
                    continue;
                }

                // Drops only tables whose Cells are default or empty and keeps null entries; e.g.
                // tables [A with 3 cells, B with no cells, null] become [A, null].
                var tables = page.Tables.Where(t => t == null || !t.Cells.IsDefaultOrEmpty).ToImmutableArray();
                builder.Add(new PageTemplate(page.Evidence, page.Fields, tables, page.Page, page.Size, page.SkewAngle));
            }

            // Rebuilds the template with the same identifiers and the new page list, pages in
            // their original order.
            return new FormTemplate(template.DocumentTypeId, template.FormId, template.FormName, template.OriginalFileExtension, builder.ToImmutable());
        }

        public async System.Threading.Tasks.Task CreateTemplate(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            // The semaphore is held across the existence check and the write so two creators of
            // the same FormId cannot both pass the check. SemaphoreSlim is not reentrant, so
            // nothing called inside may wait on it again; GetTemplate does not.
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var existingTemplate = await GetTemplate(template.FormId).ConfigureAwait(false);
                if (existingTemplate != null)
                {
                    throw new InvalidOperationException($"Template with {template.FormId} already exists");
                }
                // Existing templates come back already stripped of empty tables, so writing the
                // list also persists that cleanup for all of them.
                var templateList = (await GetTemplatesAsync().ConfigureAwait(false)).ToList();
                templateList.Add(template);
                _persistenceObject.SerializedTemplates = Serialize(templateList.ToArray());
            }
            finally
            {
                _semaphore.Release();
            }
        }
        
        public async System.Threading.Tasks.Task CreateTemplate(FormTemplate template, Stream originalFileStream, Document dom, string rawText)
        {
            Check.NotNull(template, nameof(template));
            Check.NotNull(dom, nameof(dom));
            Check.NotEmpty(rawText, nameof(rawText));
            
            // Validation runs before the template is recorded, so a template whose file names
            // resolve outside its folder is rejected without being stored.
            ValidateTemplateStorageLocations(template);

            // A duplicate FormId throws here, before any file is created; the semaphore is
            // released again before the file writes below.
            await CreateTemplate(template).ConfigureAwait(false);
            
            var originalRawTextFileName = GetOriginalRawTextFileName(template);
            var originalDomFileName = GetOriginalDomFileName(template);
            var originalDocumentFileName = GetOriginalDocumentFileName(template);

            // All three file names share one folder, so creating the raw text file's directory
            // covers the other two.
            _fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(originalRawTextFileName));
            
            using (var fileStream = _fileSystem.File.Create(originalDocumentFileName))
            {
                // Seekable streams are rewound so the whole document is copied even if it was
                // already read; a non-seekable stream is copied from its current position.
                if (originalFileStream.CanSeek) originalFileStream.Seek(0, SeekOrigin.Begin);
                await originalFileStream.CopyToAsync(fileStream).ConfigureAwait(false);
            }

            // The DOM is stored as its serialized text, which GetOriginalDocumentDom later parses
            // back with Document.Deserialize.
            await WriteAllTextAsync(originalDomFileName, dom.Serialize()).ConfigureAwait(false);
            await WriteAllTextAsync(originalRawTextFileName, rawText).ConfigureAwait(false);
        }
        
        public async System.Threading.Tasks.Task CreateTemplate(FormTemplate template, string originalFilePath, Document dom, string rawText)
        {
            Check.NotNull(template, nameof(template));
            Check.NotEmpty(originalFilePath, nameof(originalFilePath));
            Check.NotNull(dom, nameof(dom));
            Check.NotEmpty(rawText, nameof(rawText));
            
            // The extension is taken without its dot and compared ignoring case, e.g. "scan.PDF"
            // gives "PDF", which matches an OriginalFileExtension of "pdf"; a mismatch throws
            // before anything is stored.
            var extension = Path.GetExtension(originalFilePath).TrimStart('.');
            if (!string.Equals(template.OriginalFileExtension,  extension, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(nameof(template.OriginalFileExtension));
            }
            
            // The source file stays open until the stream overload has finished copying and is
            // closed afterwards.
            using (var fs = _fileSystem.File.OpenRead(originalFilePath))
            {
                await CreateTemplate(template, fs, dom, rawText).ConfigureAwait(false);
            }
        }

        public async System.Threading.Tasks.Task UpdateTemplate(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var templates = (await GetTemplatesAsync().ConfigureAwait(false)).ToArray();
                // The index lets the entry be replaced in place, keeping the template's position
                // in the stored array.
                var (existingTemplate, inxTemplate) = FindTemplate(template.FormId, templates);
                if (existingTemplate == null)
                {
                    throw new InvalidOperationException($"Template {template.FormId} not found");
                }

                // DocumentTypeId selects the folder and OriginalFileExtension the document file
                // name, so changing either would make the computed file paths point where no files
                // were written. The type id compares ignoring case, the extension
                // case-sensitively, so "PDF" to "pdf" is refused.
                if (!string.Equals(existingTemplate.DocumentTypeId, template.DocumentTypeId, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("DocumentTypeId cannot be changed");
                }
                
                if (existingTemplate.OriginalFileExtension != template.OriginalFileExtension)
                {
                    throw new InvalidOperationException("OriginalFileExtension cannot be changed");
                }

                templates[inxTemplate] = template;
                _persistenceObject.SerializedTemplates = Serialize(templates);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Linear scan returning the first case-insensitive FormId match and its index, or (null,
        /// -1) when none matches.
        /// </summary>
        private static (FormTemplate, int) FindTemplate(string formId, FormTemplate[] templates)
        {
            FormTemplate result = null;
            var inx = -1;
            for (var i = 0; i < templates.Length; ++i)
            {
                if (string.Equals(templates[i].FormId, formId, StringComparison.OrdinalIgnoreCase))
                {
                    result = templates[i];
                    inx = i;
                    break;
                }
            }

            return (result, inx);
        }

        public async System.Threading.Tasks.Task DeleteTemplate(string formId)
        {
            Check.NotEmpty(formId, nameof(formId));
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var templates =  (await GetTemplatesAsync().ConfigureAwait(false)).ToArray();
                var (existingTemplate, inxTemplate) = FindTemplate(formId, templates);
                if (existingTemplate == null)
                {
                    throw new InvalidOperationException($"Template {formId} was not found");
                }
                var templatesList = templates.ToList();
                templatesList.RemoveAt(inxTemplate);
                // The record is removed first; the file removal below happens within the same
                // semaphore hold.
                _persistenceObject.SerializedTemplates = Serialize(templatesList.ToArray());
                
                // delete associated documents
                var originalFilesFolder = GetOriginalFilesFolder(existingTemplate);
                var originalDocumentFileName = GetOriginalDocumentFileName(existingTemplate);
                var originalRawTextFileName = GetOriginalRawTextFileName(existingTemplate);
                var originalDomFileName = GetOriginalDomFileName(existingTemplate);
                // Each file is deleted only if its resolved path stays inside the template folder
                // and it exists; missing files are skipped without error, and the folder itself is
                // left in place.
                if (IsInsideFolder(originalFilesFolder, originalDocumentFileName) && _fileSystem.File.Exists(originalDocumentFileName)) _fileSystem.File.Delete(originalDocumentFileName);
                if (IsInsideFolder(originalFilesFolder, originalRawTextFileName) && _fileSystem.File.Exists(originalRawTextFileName)) _fileSystem.File.Delete(originalRawTextFileName);
                if (IsInsideFolder(originalFilesFolder, originalDomFileName) && _fileSystem.File.Exists(originalDomFileName)) _fileSystem.File.Delete(originalDomFileName);
            }
            finally
            {
                _semaphore.Release();
            }
        } 

        public Document GetOriginalDocumentDom(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            var fileDomName = GetOriginalDomFileName(template);
            // ReadAllText throws if the DOM file is missing; HasOriginalFilesPresent can be
            // checked first.
            var content =_fileSystem.File.ReadAllText(fileDomName);
            return Document.Deserialize(content);
        }

        public string GetOriginalDocumentRawText(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            var fileTextName = GetOriginalRawTextFileName(template);
            return _fileSystem.File.ReadAllText(fileTextName);
        }

        public bool HasOriginalFilesPresent(FormTemplate template)
        {
            // True only when all three files exist.
            return _fileSystem.File.Exists(GetOriginalDocumentFileName(template)) &&
                   _fileSystem.File.Exists(GetOriginalDomFileName(template)) &&
                   _fileSystem.File.Exists(GetOriginalRawTextFileName(template));
        }

        public string GetOriginalDomFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            var folder = GetOriginalFilesFolder(template);
            // Example: storage path "C:\store", persistence id "abc12", DocumentTypeId "invoices"
            // and FormId "f1" give "C:\store\abc12\invoices\f1.0.dom.json" when sanitizing leaves
            // those segments unchanged.
            return $"{folder}\\{template.FormId}.0.dom.json";
        }

        private string GetOriginalRawTextFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            var folder = GetOriginalFilesFolder(template);
            return $"{folder}\\{template.FormId}.0.text.txt";
        }

        public string GetOriginalDocumentFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            var folder = GetOriginalFilesFolder(template);
            // FormId and OriginalFileExtension enter the names unsanitized;
            // ValidateTemplateStorageLocations and IsInsideFolder confirm the resolved path stays
            // inside the folder before files are written or deleted.
            return $"{folder}\\{template.FormId}.0.original.{template.OriginalFileExtension}";
        }

        private string GetOriginalFilesFolder(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            // Layout is storage path, then the truncated persistence id, then DocumentTypeId, the
            // two ids passed through SanitizeFileName and joined with a literal backslash.
            return $"{_originalFilesStoragePath}" +
                   $"\\{_persistenceId.SanitizeFileName()}" +
                   $"\\{template.DocumentTypeId.SanitizeFileName()}";
        }

        public void SaveSettings(TemplateSettings settings)
        {
            // Replaces the whole settings blob and takes no lock; ChangeSetting wraps
            // read-modify-write of it in the semaphore.
            var serializedSetting = JsonConvert.SerializeObject(settings);
            _persistenceObject.SerializedSettings = serializedSetting;
        }

        public TemplateSettings GetSettings()
        {
            var content = _persistenceObject.SerializedSettings;
            return JsonConvert.DeserializeObject<TemplateSettings>(content);
        }

        public void SaveSignatureFields(string documentTypeId, SignatureField[] signatureFields)
        {
            ChangeSetting(s => s.WithSignatureFields(documentTypeId, signatureFields));
        }
        
        public void SaveHandwritingFields(string documentTypeId, HandwritingField[] handwritingFields)
        {
            ChangeSetting(s => s.WithHandwritingFields(documentTypeId, handwritingFields));
        }
        
        public void SaveBooleanSynonyms(string documentTypeId, bool valueToDefineSynonymsFor, string[] listOfSynonyms)
        {
            ChangeSetting(s => s.WithBooleanSynonyms(documentTypeId, valueToDefineSynonymsFor, listOfSynonyms));
        }

        /// <summary>
        /// Read-modify-write of the whole settings object under the same semaphore as template
        /// writes, so a concurrent settings change in this instance is not overwritten by a stale
        /// copy. Wait blocks the calling thread while an async template write holds the semaphore.
        /// </summary>
        private void ChangeSetting(Func<TemplateSettings, TemplateSettings> changeFunc)
        {
            _semaphore.Wait();
            try
            {
                var settings = GetSettings();
                settings = changeFunc(settings);
                SaveSettings(settings);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void ValidateTemplateStorageLocations(FormTemplate template)
        {
            // Throws ArgumentException if any of the three file names resolves outside the
            // template folder; nothing on disk is touched.
            var originalRawTextFileName = GetOriginalRawTextFileName(template);
            var originalDomFileName = GetOriginalDomFileName(template);
            var originalDocumentFileName = GetOriginalDocumentFileName(template);
            var originalFilesFolder = GetOriginalFilesFolder(template);
            if (!IsInsideFolder(originalFilesFolder, originalRawTextFileName) ||
                !IsInsideFolder(originalFilesFolder, originalDomFileName) ||
                !IsInsideFolder(originalFilesFolder, originalDocumentFileName))
            {
                throw new ArgumentException("Template file locations must be inside the original files folder", nameof(template));
            }
        }

        private bool IsInsideFolder(string folder, string filePath)
        {
            // A trailing separator is forced onto the folder so a sibling with a longer name does
            // not match: "C:\a\b" becomes "C:\a\b\", and "C:\a\bc\x.txt" does not start with it.
            var fullFolder = _fileSystem.Path.GetFullPath(folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = _fileSystem.Path.GetFullPath(filePath);
            // The comparison ignores case; GetFullPath collapses ".." segments first, so
            // "C:\a\b\..\c.txt" resolves to "C:\a\c.txt" and is rejected for folder "C:\a\b".
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
        
        private async System.Threading.Tasks.Task WriteAllTextAsync(string filePath, string data)
        {
            // CreateText creates the file or overwrites an existing one.
            using (var sw = _fileSystem.File.CreateText(filePath))
            {
                await sw.WriteAsync(data).ConfigureAwait(false);
            }
        }

        private FormTemplate[] Deserialize(string content)
        {
            // The same PrettyBoxConverter is passed to Serialize below, so reading and writing use
            // matching conversion.
            return JsonConvert.DeserializeObject<FormTemplate[]>(content, new PrettyBoxConverter());
        }

        private string Serialize(FormTemplate[] templates)
        {
            return JsonConvert.SerializeObject(templates, new PrettyBoxConverter());
        }

        private readonly string _originalFilesStoragePath;
        private readonly string _persistenceId;
        private readonly IFormTemplatesPersistenceObject _persistenceObject;
        /// <summary>
        /// Single slot: at most one template or settings change runs at a time per instance;
        /// separate instances are not coordinated by it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Static, so it serializes migrations across all instances in the same process, not across
        /// processes.
        /// </summary>
        private static readonly object s_lockObject = new object();


        /// <summary>
        /// Only managed state is owned, so the path with disposing false does nothing; after
        /// disposal, methods that wait on the semaphore throw ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _semaphore?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Will copy original files from their legacy location to the new location
        /// </summary>
        private void PerformMigrations()
        {
            // there might be multiple instances of extractors starting at the same time
            lock (s_lockObject)
            {
                // Runs on every construction; files already at the new location are left alone, so
                // repeated runs copy nothing new.
                MigrateOriginalFilesToIndividualExtractorLocationsForBelow4_8();
            }
        }

        private void MigrateOriginalFilesToIndividualExtractorLocationsForBelow4_8()
        {
            // Reads templates without the semaphore, during construction before any other caller
            // can reach this instance.
            var templates = GetTemplates();
            foreach (var template in templates)
            {
                try
                {
                    // A template whose paths escape its folder throws here; the catch logs it and
                    // moves on, so one bad entry does not stop the migration of the others.
                    ValidateTemplateStorageLocations(template);

                    var newOriginalRawTextFileName = GetOriginalRawTextFileName(template);
                    var newOriginalDomFileName = GetOriginalDomFileName(template);
                    var newOriginalDocumentFileName = GetOriginalDocumentFileName(template);

                    // Copies rather than moves: legacy files stay where they are, and a file
                    // already at the new location is never overwritten.
                    if (!_fileSystem.File.Exists(newOriginalRawTextFileName))
                    {
                        var oldOriginalRawTextFileName = GetLegacyOriginalRawTextFileName(template);
                        if (_fileSystem.File.Exists(oldOriginalRawTextFileName))
                        {
                            _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(newOriginalRawTextFileName));
                            _fileSystem.File.Copy(oldOriginalRawTextFileName, newOriginalRawTextFileName);
                        }
                    }
                    
                    if (!_fileSystem.File.Exists(newOriginalDomFileName))
                    {
                        var oldOriginalDomFileName = GetLegacyOriginalDomFileName(template);
                        if (_fileSystem.File.Exists(oldOriginalDomFileName))
                        {
                            _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(newOriginalDomFileName));
                            _fileSystem.File.Copy(oldOriginalDomFileName, newOriginalDomFileName);
                        }
                    }
                    
                    if (!_fileSystem.File.Exists(newOriginalDocumentFileName))
                    {
                        var oldOriginalDocumentFileName = GetLegacyOriginalDocumentFileName(template);
                        if (_fileSystem.File.Exists(oldOriginalDocumentFileName))
                        {
                            _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(newOriginalDocumentFileName));
                            _fileSystem.File.Copy(oldOriginalDocumentFileName, newOriginalDocumentFileName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
        }

        /// <summary>
        /// The legacy layout had no persistence id segment, no ".0" in the name and an unsanitized
        /// DocumentTypeId; e.g. "C:\store\invoices\f1.text.txt" is copied to
        /// "C:\store\abc12\invoices\f1.0.text.txt".
        /// </summary>
        private string GetLegacyOriginalRawTextFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            return $"{_originalFilesStoragePath}" +
                   $"\\{template.DocumentTypeId}" +
                   $"\\{template.FormId}.text.txt";
        }

        private string GetLegacyOriginalDomFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            return $"{_originalFilesStoragePath}" +
                   $"\\{template.DocumentTypeId}" +
                   $"\\{template.FormId}.dom.json";
        }

        private string GetLegacyOriginalDocumentFileName(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            return $"{_originalFilesStoragePath}" +
                   $"\\{template.DocumentTypeId}" +
                   $"\\{template.FormId}.original.{template.OriginalFileExtension}";
        }        
    }
}
