/*
 * Contract for storing form templates and, alongside a template, its original file, DOM and raw
 * text. Templates can be listed synchronously or asynchronously, fetched by form id, created,
 * updated and deleted. Per-template queries return the stored original file name, DOM and raw
 * text. Settings, signature fields, handwriting fields and boolean synonyms are saved separately,
 * keyed by document type where one is given.
 */
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    internal interface IFormTemplatesStorage
    {
        string OriginalFilesStorageLocation { get; }

        ImmutableArray<FormTemplate> GetTemplates();

        Task<ImmutableArray<FormTemplate>> GetTemplatesAsync();

        Task<FormTemplate> GetTemplate(string formId);

        bool AreTemplatesPresent();

        /// <summary>
        /// The original file can be passed as a stream here or as a path in the next overload.
        /// </summary>
        Task CreateTemplate(FormTemplate template, Stream originalFileStream, Document dom, string rawText);

        Task CreateTemplate(FormTemplate template, string originalFilePath, Document dom, string rawText);

        Task CreateTemplate(FormTemplate template);

        Task UpdateTemplate(FormTemplate template);

        Task DeleteTemplate(string formId);

        string GetOriginalDocumentFileName(FormTemplate template);

        Document GetOriginalDocumentDom(FormTemplate template);

        string GetOriginalDocumentRawText(FormTemplate template);

        bool HasOriginalFilesPresent(FormTemplate template);

        void SaveSettings(TemplateSettings settings);

        TemplateSettings GetSettings();

        void SaveSignatureFields(string documentTypeId, SignatureField[] signatureFields);

        void SaveHandwritingFields(string documentTypeId, HandwritingField[] handwritingFields);

        void SaveBooleanSynonyms(string documentTypeId, bool valueToDefineSynonymsFor, string[] listOfSynonyms);

        void ValidateTemplateStorageLocations(FormTemplate template);
    }
}
