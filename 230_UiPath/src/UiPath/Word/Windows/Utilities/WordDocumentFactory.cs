/*
 * Builds an IWordDocument by getting a Word application through an instance manager, then
 * attaching to an open document or opening or creating one as WordArguments describe. Create calls
 * CreateApplication and then CreateDocument, which tries AttachToOpenedDocument before
 * OpenOrCreateNewDocument; if any document step throws, Create disposes the application wrapper.
 * Sensitivity label changes and auto-saving run through ExecuteInReadyState with explicit
 * timeouts. The two static entry points differ: design time uses the plain instance manager, and
 * runtime uses the shared reference-counting one.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Diagnostics;
using System.IO;
using UiPath.Shared.Desktop;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;
using Document = Microsoft.Office.Interop.Word.Document;
using Word = Microsoft.Office.Interop.Word;

namespace UiPath.Word.Windows.Utilities
{
    internal partial class WordDocumentFactory : IWordDocumentFactory
    {
        private readonly IWordInstanceManager _instanceManager;

        public WordDocumentFactory(IWordInstanceManager instanceManager, WordArguments arguments)
        {
            _instanceManager = instanceManager;
            Arguments = arguments;
        }

        public WordArguments Arguments { get; }

        public IWordDocument Create(AttachMode attachMode)
        {
            var comApplication = CreateApplication(attachMode);
            try
            {
                return CreateDocument(comApplication, attachMode);
            }
            catch (Exception)
            {
                comApplication.Dispose();
                throw;
            }
        }

        private WordComWrapper CreateApplication(AttachMode attachMode)
        {
            WordComWrapper comApplication;
            try
            {
                switch (attachMode)
                {
                    case AttachMode.Attach:
                    case AttachMode.AttachOrThrowOnFail:
                        comApplication = _instanceManager.Attach();
                        break;
                    case AttachMode.StartOrAttach:
                    default:
                        comApplication = _instanceManager.StartOrAttach(Arguments.Visible);
                        break;
                }

                // Set on every wrapper so that, when the instance is managed elsewhere, disposing
                // the wrapper does not release Word.
                comApplication.DisableComRelease = Arguments.UseExternalInstanceManagement;
            }
            catch (Exception ex)
            {
                // Any failure to attach or start, including an attach-only mode with no running
                // Word, is reported as WordNotFound with the cause kept inside.
                throw new WordException(UiPath_Word.WordNotFound, ex);
            }

            return comApplication;
        }

        private IWordDocument CreateDocument(WordComWrapper comApplication, AttachMode attachMode)
        {
            IWordDocument iDoc = null;
            var createdNew = false;

            var docToAttachTo = AttachToOpenedDocument(comApplication, attachMode);
            if (docToAttachTo != null)
            {
                iDoc = docToAttachTo;
            }
            else
            {
                // Only StartOrAttach may open or create a file; the attach modes need a document
                // that is already open.
                if (attachMode != AttachMode.StartOrAttach)
                {
                    throw new WordException(UiPath_Word.WordNotFound);
                }

                iDoc = OpenOrCreateNewDocument(comApplication, out createdNew);
            }

            // A document created just now had its label set before its first save, so it is
            // skipped here. Attached and opened documents get the label change followed by an
            // auto-save.
            if (!createdNew)
            {
                UpdateSensitivityLabel(iDoc, Arguments.SensitivityOperation, Arguments.SensitivityLabel, autoSave: true);
            }

            return iDoc;
        }

        internal static void UpdateSensitivityLabel(object iDoc, WordLabelOperation operation, IWordLabelObject label, bool autoSave)
        {
            // None means the label stays as it is, so neither the label step nor the auto-save
            // runs.
            if (operation == WordLabelOperation.None)
                return;

            // iDoc may be a WordDocument or a raw Document, as during creation. Target uses
            // whichever applies; for a raw Document, doc stays null and the auto-save below does
            // nothing.
            var doc = iDoc as WordDocument;
            ExecuteInReadyState(() =>
            {
                // The operation is converted by its underlying value, so WordLabelOperation and
                // SensitivityLabelOperation must keep matching values. When no label is given, the
                // error message uses an empty label id.
                var data = new SensitivityLabelOperationData
                {
                    Target = doc?.Document ?? iDoc as Document,
                    Operation = (SensitivityLabelOperation)operation,
                    LabelId = label?.LabelId,
                    Justification = label?.Justification,
                    ExceptionWrapper = ex => new WordException(string.Format(UiPath_Word.Exception_SensitivityLabelOperationFailed, operation, label?.LabelId ?? string.Empty), ex),
                };
                SensitivityLabelUtils.ProcessSensitivityLabelOperation(data);
            }, timeoutMilliseconds: 60000, retryForAllErrors: true);

            // The label step retries on any error within 60 seconds, while the auto-save uses the
            // same timeout without retryForAllErrors.
            if (!autoSave)
                return;

            ExecuteInReadyState(() =>
            {
                doc?.AutoSaveDocument();
            }, timeoutMilliseconds: 60000);
        }

        internal static IWordLabelObject GetSensitivityLabel(IWordDocument iDoc)
        {
            // Starts with an empty id, so callers get an empty LabelId rather than null when iDoc
            // is not a WordDocument or Word reports no label.
            var labelObject = new WordLabelObject { LabelId = string.Empty };
            if (iDoc is WordDocument targetDoc)
            {
                ExecuteInReadyState(() =>
                {
                    var data = new SensitivityLabelOperationData
                    {
                        Target = targetDoc.Document,
                        Operation = SensitivityLabelOperation.Get,
                        ExceptionWrapper = ex => new WordException(string.Format(UiPath_Word.Exception_SensitivityLabelOperationFailed, SensitivityLabelOperation.Get, string.Empty), ex),
                    };

                    SensitivityLabelUtils.ProcessSensitivityLabelOperation(data);
                    if (!string.IsNullOrEmpty(data.LabelId))
                    {
                        labelObject.LabelId = data.LabelId;
                    }
                }, timeoutMilliseconds: 60000, retryForAllErrors: true);
            }

            return labelObject;
        }

        internal static void ExecuteInReadyState(Action actionToExecuteWhenReady, long timeoutMilliseconds = 300000, bool retryForAllErrors = false)
        {
            // The readiness check always returns true. The failure message names the collected
            // error codes when there are any and otherwise says the application is not ready; the
            // default timeout of 300000 ms is five minutes.
            ExecuteInReadyStateHelper.ExecuteInReadyState<WordException>(
                isReady: () => true,
                actionToExecuteWhenReady,
                createException: errCodes => throw new WordException(!string.IsNullOrEmpty(errCodes)
                    ? string.Format(UiPath_Word.WordOperationFailed, errCodes)
                    : UiPath_Word.ApplicationNotReady),
                timeoutMilliseconds,
                retryForAllErrors);
        }

        private IWordDocument AttachToOpenedDocument(WordComWrapper comApplication, AttachMode attachMode)
        {
            try
            {
                Document docToUse = null;
                // Matching by path comes first; the window handle is used only when no document
                // matched the path.
                if (!TryAttachToDocumentByPath(comApplication, attachMode, out docToUse))
                {
                    TryAttachToDocumentByWindowHandle(comApplication, out docToUse);
                }

                if (docToUse != null)
                {
                    // An attached document was opened by someone else, so the copied arguments
                    // turn off closing on dispose.
                    return new WordDocument(comApplication, docToUse, new WordArguments(Arguments)
                    {
                        CloseDocumentOnDispose = false,
                    });
                }
            }
            catch (Exception e)
            {
                // Errors while attaching are only traced, which still lets the caller open the
                // file itself.
                Trace.TraceError(e.ToString());
            }

            // A caller that named a window expects that exact document, so finding none is an
            // error rather than a reason to open the file.
            if (Arguments.WindowHandle > 0)
            {
                throw new WordException(UiPath_Word.WordDocumentNotFound);
            }

            return null;
        }

        private IWordDocument OpenOrCreateNewDocument(WordComWrapper comApplication, out bool createdNew)
        {
            Document document = null;
            Documents documents = null;
            createdNew = false;
            try
            {
                // The path is normalised first: a bare local name such as "report" becomes an
                // absolute .docx path, and web addresses are sanitised.
                var path = Arguments.Path.GetUsablePath();
                try
                {
                    documents = comApplication.ComApp.Documents;
                }
                catch
                {
                    // The cause is dropped, and failure to read Documents is reported as Word not
                    // being found.
                    throw new WordException(UiPath_Word.WordNotFound);
                }

                if (path.IsLocalWordFile())
                {
                    if (File.Exists(path))
                    {
                        document = documents.Open(FileName: path, Visible: Arguments.Visible,
                         ReadOnly: Arguments.ReadOnly);
                    }
                    else if (Arguments.CreateIfNotExists)
                    {
                        document = documents.Add();
                        // The save format is chosen from the path's extension.
                        var wordFormat = WordSaveAsTypeExtensions.GetWdSaveFormatFromExtension(path);

                        // The label is set before SaveAs so that the first file written already
                        // carries it. Auto-save is off because the document has no file yet.
                        UpdateSensitivityLabel(document, Arguments.SensitivityOperation, Arguments.SensitivityLabel, autoSave: false);
                        document.SaveAs(FileName: path, FileFormat: wordFormat);
                        createdNew = true;
                    }
                    else
                    {
                        throw new WordException(string.Format(UiPath_Word.DocumentFileNotFoundException, path));
                    }
                }
                else
                {
                    // Web paths are opened without the Visible option; visibility for both cases
                    // is handled below.
                    document = documents.Open(FileName: path, ReadOnly: Arguments.ReadOnly);
                }

                // When Visible is set, both the application and the document are shown. When it is
                // false, nothing here hides an instance that is already visible.
                if (Arguments.Visible)
                {
                    comApplication.ComApp.Visible = true;
                    document.Activate();
                }

                return new WordDocument(comApplication, document, new WordArguments(Arguments));
            }
            catch
            {
                // A document that was partly opened or created is closed and released before the
                // exception continues to Create.
                if (document != null)
                {
                    document.Close();
                    document.ReleaseComObject();
                }

                throw;
            }
            finally
            {
                // Runs on both success and failure; documents may still be null here, and the
                // release skips null.
                documents.ReleaseComObject();
            }
        }

        public static IWordDocument CreateDesignTimeWordDocument(WordArguments arguments, AttachMode attachMode)
        {
            // This changes the caller's own arguments object, so design-time documents are not
            // closed on dispose.
            arguments.CloseDocumentOnDispose = false;
            var iDocFactory = new WordDocumentFactory(new WordDefaultComInstanceManager(), arguments);
            return iDocFactory.Create(attachMode);
        }

        public static IWordDocument CreateRuntimeWordDocument(WordArguments arguments)
        {
            // Runtime documents share the single manager from
            // WordRefCountInstanceManager.InstanceManager and always use StartOrAttach.
            var iDocFactory = new WordDocumentFactory(WordRefCountInstanceManager.InstanceManager, arguments);
            return iDocFactory.Create(AttachMode.StartOrAttach);
        }
    }
}
