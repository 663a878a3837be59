/*
 * Wraps a CodeEditor control and its SyntaxEditor document behind a stable GUID Id. Load sets the
 * C# language, registers quick info, breakpoint pointer handling and classification services on
 * it, reads the file, and hooks the key and modified-state events; Unload removes those handlers
 * and services. Save writes the file back with the line terminator found on load. The marshaled
 * view for the host is created lazily once, and dirty-state changes are raised as
 * CodeDocumentChanged for the endpoint to forward.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using UiPath.Shared.Events;
using UiPath.Studio.Api.Theme;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Actipro;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using WorkflowEventArgs = UiPath.Studio.Plugin.Workflow.Services.Interfaces.WorkflowEventArgs;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views
{
    /// <summary>
    /// Wrapper over the design editor : <see cref="SyntaxEditor"/> and <see cref="CodeEditor"/>
    /// needed to refresh control's templates to keep reference only to the documents in background.
    /// </summary>
    internal class CodeEditorWrapper : ICodeEditorWrapper
    {
        /// <summary>
        /// Created on the first GetCodeEditorView call and reused afterwards.
        /// </summary>
        private UiElementMarshalToken _codeEditorViewAddin;
        private readonly CodeEditor _syntaxEditorView;
        /// <summary>
        /// Set by LoadFile and reused by Save so the file keeps its line endings.
        /// </summary>
        private LineTerminator _lineTerminator;
        private readonly IAddInProjectService _addInService;
        private readonly IBreakpointDebuggingService _breakpointDebuggingService;
        /// <summary>
        /// Initialized with the theme type at construction and passed to the classification
        /// provider in Load.
        /// </summary>
        private readonly ThemeAwareColorCache _themeAwareColorCache = new ThemeAwareColorCache();

        public string Id { get; }

        /// <summary>
        /// Reads and writes the document's FileName; the endpoint's rename updates editors through
        /// this.
        /// </summary>
        public string FilePath
        {
            get { return Document.FileName; }
            set { Document.FileName = value; }
        }

        public bool IsReadOnly
        {
            get { return Document.IsReadOnly; }
            set { Document.IsReadOnly = value; }
        }

        public SyntaxEditor SyntaxEditor => _syntaxEditorView.SyntaxEditor;

        public EditorDocument Document => SyntaxEditor.Document;

        public event EventHandler<WorkflowEventArgs> CodeDocumentChanged;

        public CodeEditorWrapper(IAddInProjectService addInService,
            IBreakpointDebuggingService breakpointDebuggingService,
            IThemeService themeService)
        {
            _addInService = addInService;
            _breakpointDebuggingService = breakpointDebuggingService;
            _themeAwareColorCache.Initialize(themeService.GetThemeType());
            _syntaxEditorView = new CodeEditor();
            // The key under which the repository stores this wrapper.
            Id = Guid.NewGuid().ToString();
        }

        public UiElementMarshalToken GetCodeEditorView()
        {
            if (_codeEditorViewAddin == null)
            {
                _codeEditorViewAddin = _addInService.Marshal(_syntaxEditorView, new AddInMarshalSettings { WithoutKeyboardFocusOnMouseDown = true });
            }

            return _codeEditorViewAddin;
        }

        public void Load(string filePath, ISyntaxLanguage language)
        {
            // The language must be set first, because the following services are registered on
            // Document.Language.
            Document.Language = language;
            // Register quick info after basic services have been registered
            Document.Language.RegisterService(new IndicatorQuickInfoProvider());
            Document.Language.RegisterService(new DebuggingPointerInputEventSink(_breakpointDebuggingService));
            Document.Language.RegisterService(new ExtendedCSharpTaggerProvider(new ExtendedDotNetClassificationTypeProvider(_themeAwareColorCache)));
            // The returned terminator is kept for Save.
            _lineTerminator = Document.LoadFile(filePath);

            SyntaxEditor.KeyDown += SyntaxEditor_KeyDown;
            SyntaxEditor.DocumentIsModifiedChanged += SyntaxEditor_DocumentIsModifiedChanged;
        }

        /// <summary>
        /// Unregisters the services by type: the pointer input sink, the content provider and the
        /// tagger provider.
        /// </summary>
        public void Unload()
        {
            SyntaxEditor.DocumentIsModifiedChanged -= SyntaxEditor_DocumentIsModifiedChanged;
            SyntaxEditor.KeyDown -= SyntaxEditor_KeyDown;
            Document.Language.UnregisterService<IEditorViewPointerInputEventSink>();
            Document.Language.UnregisterService<IContentProvider>();
            Document.Language.UnregisterService<ExtendedCSharpTaggerProvider>();
        }

        public void Save(string filePath)
        {
            Document.SaveFile(filePath, _lineTerminator);
        }

        /// <summary>
        /// Raised whenever the modified state flips, carrying this Id and the new IsModified value.
        /// </summary>
        private void SyntaxEditor_DocumentIsModifiedChanged(object sender, RoutedEventArgs e) =>
            CodeDocumentChanged?.SafeInvoke(this, new WorkflowEventArgs { WorkflowId = Id, IsDirty = Document.IsModified });

        private void SyntaxEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender.GetType() != typeof(SyntaxEditor) && !e.Handled) return;
            // F9 acts on the caret's current view line: breakpoints on that line are removed
            // through the service, and when that call reports true a breakpoint is toggled at the
            // line's first non-whitespace offset, as the indicator margin click does.
            if (e.Key == Key.F9)
            {
                var viewLine = SyntaxEditor.ActiveView.CurrentViewLine;
                bool isBreakpointRemoved = _breakpointDebuggingService.RemoveBreakpoints(Document, viewLine);
                if (isBreakpointRemoved)
                {
                    _breakpointDebuggingService.ToggleBreakpoint(Document, new TextSnapshotOffset(SyntaxEditor.ActiveView.CurrentSnapshot, viewLine.FirstNonWhitespaceOffset), true, true);
                }
            }
        }
    }
}
