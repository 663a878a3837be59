/*
 * Exposes taxonomy reads and edits as synchronous methods on an object that TaxonomyManagerService
 * registers with the browser under the name "taxonomyModule". Each method checks its string
 * arguments, calls the shared ITaxonomyInfoProvider with CancellationToken.None, and blocks on the
 * returned task until it finishes. Reads return strings produced by SerializationUtils. Document
 * type edits also arrive as serialized strings. Every method logs any exception through
 * Trace.TraceError and rethrows it unchanged, so the caller still receives the failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;

using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Contracts;
using UiPath.TorvaVio.TaxonomyManager.DTO;
using UiPath.TorvaVio.TaxonomyManager.Host.Local.Properties;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.TaxonomyManager.Host.Local.Modules
{
    sealed class TaxonomyModule
    {
        /// <summary>
        /// Provider shared by every operation; all taxonomy reads and writes go through it.
        /// </summary>
        readonly ITaxonomyInfoProvider _taxonomyInfoProvider;

        /// <summary>
        /// Path reported back by GetTaxonomyMetadata; nothing in this class reads or writes the
        /// file itself.
        /// </summary>
        readonly string _taxonomyFilePath;

        /// <summary>
        /// Window hosting the browser; only Close uses it.
        /// </summary>
        readonly Window _taxonomyWindow;

        public TaxonomyModule(ITaxonomyInfoProvider taxonomyInfoProvider, string taxonomyFilePath, Window taxonomyWindow)
        {
            _taxonomyInfoProvider = taxonomyInfoProvider;
            _taxonomyFilePath = taxonomyFilePath;
            _taxonomyWindow = taxonomyWindow;
        }

        public string GetTaxonomyInfo()
        {
            try
            {
                // Blocks on the task, so a failure inside it surfaces as an AggregateException
                // wrapping the original error, and that wrapper is what gets logged and rethrown.
                var info = _taxonomyInfoProvider.GetTaxonomyInfo(CancellationToken.None).Result;
                // A null result becomes an exception carrying the localized
                // ContentNotFoundException text instead of being serialized.
                if (info == null)
                {
                    throw new Exception(Resources.ContentNotFoundException);
                }

                return SerializationUtils.SerializeToString(info);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public string GetTaxonomyMetadata()
        {
            try
            {
                // A one-entry map, for example TaxonomyFilePath mapped to the path given to the
                // constructor, so the caller reads the value by key.
                var metadata = new Dictionary<string, string>()
                {
                    ["TaxonomyFilePath"] = _taxonomyFilePath
                };
                return SerializationUtils.SerializeToString(metadata);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public string UpdateDocumentType(string newDocumentType)
        {
            try
            {
                Check.NotEmpty(newDocumentType, nameof(newDocumentType));
                // The argument is a serialized DocumentType, turned back into an object before the
                // provider sees it.
                var documentType = SerializationUtils.DeserializeFromString<DocumentType>(newDocumentType);

                var newDocTypeId = _taxonomyInfoProvider.UpdateDocumentType(documentType, CancellationToken.None).Result;
                // A null id counts as a failed update, and the localized ErrorPerformingOperation
                // text is formatted with the operation's name.
                if (newDocTypeId == null)
                {
                    throw new Exception(string.Format(Resources.ErrorPerformingOperation, "UPDATE DOCUMENT TYPE"));
                }

                // Wrapped in an anonymous object so the serialized result carries the id under the
                // NewDocTypeId property.
                return SerializationUtils.SerializeToString(new { NewDocTypeId = newDocTypeId });
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void DeleteDocumentType(string documentTypeId)
        {
            try
            {
                Check.NotEmpty(documentTypeId, nameof(documentTypeId));
                // GetAwaiter().GetResult() blocks like .Result but rethrows the task's own
                // exception rather than an AggregateException. Every void operation below uses the
                // same pattern.
                _taxonomyInfoProvider.DeleteDocumentType(documentTypeId, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void AddGroup(string documentGroupName)
        {
            try
            {
                Check.NotEmpty(documentGroupName, nameof(documentGroupName));
                _taxonomyInfoProvider.AddGroup(documentGroupName, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void EditGroupName(string oldGroupName, string newGroupName)
        {
            try
            {
                Check.NotEmpty(newGroupName, nameof(newGroupName));
                _taxonomyInfoProvider.EditGroupName(oldGroupName, newGroupName, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void DeleteGroup(string documentGroupName)
        {
            try
            {
                Check.NotEmpty(documentGroupName, nameof(documentGroupName));
                _taxonomyInfoProvider.DeleteGroup(documentGroupName, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void AddCategory(string documentGroupName, string categoryName)
        {
            try
            {
                // Both names are checked before the provider is called, so a rejected argument
                // leaves the taxonomy untouched.
                Check.NotEmpty(documentGroupName, nameof(documentGroupName));
                Check.NotEmpty(categoryName, nameof(categoryName));
                _taxonomyInfoProvider.AddCategory(documentGroupName, categoryName, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void EditCategory(string documentGroupName, string oldCategory, string newCategory)
        {
            try
            {
                Check.NotEmpty(documentGroupName, nameof(documentGroupName));
                Check.NotEmpty(oldCategory, nameof(oldCategory));
                Check.NotEmpty(newCategory, nameof(newCategory));
                _taxonomyInfoProvider.EditCategory(documentGroupName, oldCategory, newCategory, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void DeleteCategory(string documentGroupName, string categoryName)
        {
            try
            {
                Check.NotEmpty(documentGroupName, nameof(documentGroupName));
                Check.NotEmpty(categoryName, nameof(categoryName));
                _taxonomyInfoProvider.DeleteCategory(documentGroupName, categoryName, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void Close()
        {
            try
            {
                // WPF windows may only be used from the thread that owns them, so the close is
                // queued on the window's Dispatcher. This method returns without waiting, and the
                // Closing handler attached in TaxonomyManagerService can still cancel the close
                // when the page reports unsaved changes.
                _taxonomyWindow.Dispatcher.InvokeAsync(() =>
                {
                    _taxonomyWindow.Close();
                });
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }
    }
}
