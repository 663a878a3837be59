/*
 * Opens or creates a Word document for the duration of its Body and releases it afterwards.
 * Execute resolves and validates the file path, writes an audit entry, and turns the sensitivity
 * label argument into a label object. It then builds the document through WordDocumentFactory with
 * the scope's options. The document is stored in the Document field and handed to Body as its
 * argument, and OnCompleted and OnFaulted dispose it. CacheMetadata reports path, create-from-URL
 * and missing-label problems at design time.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;

using UiPath.Shared.Activities;
using UiPath.Word.Windows.Utilities;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities
{
    [MetadataInfo(Key = "UIAutomationHost")]
    [MetadataInfo(Key = "UIAutomationProcessNames", Value = "winword.exe")]
    public class WordApplicationScope : NativeActivity
    {
        private const string AuditActivityName = "Use Word File";
        private const string AuditWordFileFieldName = "wordFile";

        /// <summary>
        /// Shared between Execute and the completion callbacks, which dispose it.
        /// </summary>
        internal WordDocument Document;

        [LocalizedCategory("File")]
        [LocalizedDisplayName("FilePathDisplayName")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [Browsable(false)]
        public ActivityAction<WordDocument> Body { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("Activity_WordApplicationScope_Property_ReadOnly_Name")]
        [DefaultValue(false)]
        public bool ReadOnly { get; set; } = false;

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("WordApplicationScope_SensitivityOperationDisplayName")]
        [LocalizedDescription("WordApplicationScope_SensitivityOperationDescription")]
        public WordLabelOperation SensitivityOperation { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("WordApplicationScope_SensitivityLabelDisplayName")]
        [LocalizedDescription("WordApplicationScope_SensitivityLabelDescription")]
        public InArgument<object> SensitivityLabel { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("UseWordFile_CreateNewFile")]
        [DefaultValue(true)]
        public bool CreateNewFile { get; set; } = true;

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("UseWordFile_AutoSave")]
        [DefaultValue(true)]
        public bool AutoSave { get; set; } = true;

        /// <summary>
        /// Name of the delegate argument through which Body's children receive the document.
        /// </summary>
        internal static string DocumentScopePropertyTag => "WordDocumentScope";

        public WordApplicationScope()
        {
            // The body starts as an empty Sequence whose single argument carries the WordDocument
            // created in Execute.
            var delegateArgument = new DelegateInArgument<WordDocument>(DocumentScopePropertyTag);
            var sequenceAction = new Sequence { DisplayName = UiPath.Word.Activities.Properties.UiPath_Word_Activities.Do };
            var activityDelegate = new ActivityAction<WordDocument> { Argument = delegateArgument, Handler = sequenceAction };
            Body = activityDelegate;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception);

            try
            {
                // A warning is added when we have an http/s path and we requested that the document be created
                if (CreateNewFile && !IsLocalPath())
                {
                    // The second constructor argument marks this as a warning, so the workflow
                    // still passes validation.
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.CreateNewNotSupportedWithURLs, true));
                }
            }
            catch
            {
                // Catching errors thrown by the PathExtensions class - the FilePath property might contain invalid chars
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception));
            }

            // Adding a label requires an expression for SensitivityLabel; other operations may
            // leave it empty.
            if (SensitivityOperation == WordLabelOperation.Add)
            {
                if (SensitivityLabel?.Expression is null) 
                {
                    metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.ValidationError_SensitivityLabelIsRequired);
                }
            }
        }

        protected void CloseDocument()
        {
            Document?.Dispose();
        }

        protected override void Execute(NativeActivityContext context)
        {
            // Resolved first, so an empty or invalid path faults the activity before the audit
            // entry and the document are created.
            var path = GetWordPath(context);
            LogAuditInfo(context, path);

            var sensitivityLabelArg = SensitivityLabel.Get(context);
            // Unlike WordAddSensitivityLabel, a label object is used as given rather than copied.
            // A string becomes a label id, and anything else means no label.
            IWordLabelObject sensitivityLabel = sensitivityLabelArg switch
            {
                IWordLabelObject labelObj => labelObj,
                string labelId => new WordLabelObject { LabelId = labelId },
                _ => null
            };
            
            Document = WordDocumentFactory.CreateRuntimeWordDocument(new WordArguments
            {
                Path = path,
                CreateIfNotExists = CreateNewFile,
                ReadOnly = ReadOnly,
                AutoSave = AutoSave,
                SensitivityOperation = SensitivityOperation,
                SensitivityLabel = sensitivityLabel
            }) as WordDocument;
            if (Body != null)
            {
                // OnCompleted and OnFaulted both dispose the document, so it is released however
                // the body ends.
                context.ScheduleAction(Body, Document, OnCompleted, OnFaulted);
            }
        }

        private void LogAuditInfo(NativeActivityContext context, string filePath)
        {
            // Audit failures are only traced, so logging does not fault the scope.
            try
            {
                var eventpayload = string.Format(UiPath.Word.Activities.Properties.UiPath_Word_Activities.WordCard_Audit, filePath);
                MessageLogAudit.Log(context, AuditActivityName, eventpayload, new Dictionary<string, object> { { AuditWordFileFieldName, filePath } });
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        private string GetWordPath(NativeActivityContext context)
        {
            var emptyPathErrorMessage = string.Format(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception, DisplayName);
            // A null or empty path throws here, with the formatted message naming this activity.
            var filePath = FilePath.GetNotNullOrEmptyOrThrow(context, emptyPathErrorMessage);

            // GetValidPath receives two alternatives and picks which one to run. One builds a
            // validated absolute path with the folder-does-not-exist message; the other passes the
            // text through SanitizeWordSharePointUrl.
            return filePath.GetValidPath(() =>
            {
                return FilePath.GetValidAbsolutePath(context, emptyPathErrorMessage, UiPath.Word.Activities.Properties.UiPath_Word_Activities.FolderDoesNotExist,
                    UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception);
            }, () =>
            {
                return filePath.SanitizeWordSharePointUrl();
            });
        }

        internal bool IsLocalPath()
        {
            string filePath = FilePath?.GetInArgumentValue();
            // With no readable value, the path counts as local, so no create-from-URL warning is
            // raised.
            if (filePath == null)
                return true;
            return filePath.IsLocalWordFile();
        }

        private void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
        {
            CloseDocument();
        }

        private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
        {
            CloseDocument();
            // The fault is not marked handled here, so after the children are cancelled it still
            // propagates to the parent.
            faultContext.CancelChildren();
        }
    }
}
