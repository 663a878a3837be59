/*
 * Builds the coded-workflow editor's actions and assigns their keyboard shortcuts. Each action is
 * created on the first read of its property, wrapped with an analytics event name where one is
 * given, and then cached. The constructor stores its services and reads every property while
 * filling _editorCommands, so every action exists once construction ends. It also adds Ctrl+K
 * chords to the library's comment and uncomment commands. EditorCommands exposes that list with
 * null entries dropped, which matters because GenerateCodeCommand yields null when its profile
 * flags are off.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Linq;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.CodedWorkflow;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;

using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

[ExcludeFromCodeCoverage]
internal class CodeEditorCommands: ICodeEditorCommands
{
    /// <summary>
    /// Each backing field stays null until its property is first read. After that, the same
    /// instance and its gestures are reused.
    /// </summary>
    private EditActionBase _goToDefinitionCommand;
    private EditActionBase _toggleBreakpointCommand;
    private EditActionBase _findAllReferencesCommand;
    private EditActionBase _goToLineCommand;
    private EditActionBase _renameCommand;
    private EditActionBase _formatDocumentCommand;
    private EditActionBase _openActionsAndRefactoring;
    private EditActionBase _showCodeDocumentationCommand;
    private EditActionBase _findAllCommand;
    private EditActionBase _replaceAllCommand;
    private EditActionBase _goToImplementationCommand;
    private EditActionBase _generateCodeCommand;
    /// <summary>
    /// Filled once in the constructor and never rebuilt. A command that was null at construction
    /// time stays null here even if a later property read would return an instance.
    /// </summary>
    private List<EditActionBase> _editorCommands;
    private readonly IDispatcherService _dispatcherService;
    private readonly IOmnisharpService _omnisharpService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    private readonly IBreakpointDebuggingService _breakpointDebuggingService;
    /// <summary>
    /// Only FindAllReferencesCommand receives this endpoint. The other commands get
    /// _codeFileProjectEndpoint, which has the same interface type.
    /// </summary>
    private readonly ICodeFileProjectEndpoint _projectEndpoint;
    private readonly IWindowFactory _windowFactory;
    private readonly IFileSystem _fileSystem;
    private readonly IResourceIconsService _resourceIconsService;
    private readonly IProjectAssemblyContainer _assemblyContainer;
    private readonly IProjectWrapper _projectWrapper;
    private readonly ICodeAnalysisService _codeAnalysisService;
    private readonly ISimpleMessageBoxService _simpleMessageBoxService;
    /// <summary>
    /// Both factories take the editor view, so a new view model can be built per editor each time a
    /// dialog is shown.
    /// </summary>
    private readonly Func<IEditorView, IGoToLineDialogViewModel> _gotoLineViewModelFactory;
    private readonly Func<IEditorView, ICodeGenerationViewModel> _codeGenerationViewModelFactory;
    private readonly IUrlService _urlService;
    private readonly ICodeFileProjectEndpoint _codeFileProjectEndpoint;
    private readonly IProfile _profile;
    private readonly ICodeSettingsProjectEndpoint _codeSettingsProjectEndpoint;

    public CodeEditorCommands(
        IDispatcherService dispatcherService,
        IOmnisharpService omnisharpService,
        ISimpleDocumentService simpleDocumentService,
        ICodeEditorRepository codeEditorRepository,
        IBreakpointDebuggingService breakpointDebuggingService,
        ICodeFileProjectEndpoint projectEndpoint,
        IWindowFactory windowFactory,
        IFileSystem fileSystem,
        IResourceIconsService resourceIconsService,
        IProjectWrapper projectWrapper,
        ICodeAnalysisService codeAnalysisService,
        ISimpleMessageBoxService simpleMessageBoxService,
        Func<IEditorView, IGoToLineDialogViewModel> gotoLineViewModelFactory,
        Func<IEditorView, ICodeGenerationViewModel> codeGenerationViewModelFactory,
        IProjectAssemblyContainer assemblyContainer,
        IUrlService urlService,
        ICodeFileProjectEndpoint codeFileProjectEndpoint,
        IProfile profile,
        ICodeSettingsProjectEndpoint codeSettingsProjectEndpoint)
    {
        _dispatcherService = dispatcherService;
        _omnisharpService = omnisharpService;
        _simpleDocumentService = simpleDocumentService;
        _codeEditorRepository = codeEditorRepository;
        _breakpointDebuggingService = breakpointDebuggingService;
        _projectEndpoint = projectEndpoint;
        _windowFactory = windowFactory;
        _fileSystem = fileSystem;
        _resourceIconsService = resourceIconsService;
        _projectWrapper = projectWrapper;
        _assemblyContainer = assemblyContainer;
        _gotoLineViewModelFactory = gotoLineViewModelFactory;
        _codeGenerationViewModelFactory = codeGenerationViewModelFactory;
        _urlService = urlService;
        _simpleMessageBoxService = simpleMessageBoxService;
        _codeFileProjectEndpoint = codeFileProjectEndpoint;
        _profile = profile;
        _codeAnalysisService = codeAnalysisService;
        _codeSettingsProjectEndpoint = codeSettingsProjectEndpoint;
        // Each entry reads a property, so this initializer is what creates the actions. If the
        // profile flags are off at this moment, GenerateCodeCommand adds a null entry.
        _editorCommands = new List<EditActionBase>
        {
            GoToImplementationCommand,
            GoToDefinitionCommand,
            FormatDocumentCommand,
            OpenActionsAndRefactoringCommand,
            RenameCommand,
            GoToLineCommand,
            ToggleBreakpointCommand,
            ReplaceAllCommand,
            FindAllCommand,
            FindAllReferencesCommand,
            ShowCodeDocumentationCommand,
            GenerateCodeCommand,
            ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.CommentLines,
            ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.UncommentLines
        };

        // CommentLines and UncommentLines are the library's shared static commands, not per-editor
        // instances. The chord is added to their gesture collection rather than replacing existing
        // gestures.
        ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.CommentLines.InputGestures.Add(new MultiKeyGesture(new[] { Key.K, Key.C }, ModifierKeys.Control, "Ctrl+K, C"));
        ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.UncommentLines.InputGestures.Add(new MultiKeyGesture(new[] { Key.K, Key.U }, ModifierKeys.Control, "Ctrl+K, U"));
    }

    public EditActionBase GoToImplementationCommand
    {
        get
        {
            // Lazy creation. Later reads skip construction and gesture registration.
            if (_goToImplementationCommand is null)
            {
                // WithAnalytics takes an event name and returns the action as EditActionBase. This
                // is the value cached and handed to the editor.
                _goToImplementationCommand = new GoToImplementationCommand(_omnisharpService, _dispatcherService, _codeAnalysisService, _codeFileProjectEndpoint, _projectWrapper, _fileSystem, _simpleDocumentService, _codeEditorRepository).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpGotoImplementation");
                // Ctrl+F12 goes to implementation, while plain F12 goes to definition and
                // Shift+F12 finds references.
                _goToImplementationCommand.InputGestures.Add(new KeyGesture(Key.F12, ModifierKeys.Control));
            }

            return _goToImplementationCommand;
        }
    }

    public EditActionBase GoToDefinitionCommand
    {
        get
        {
            if (_goToDefinitionCommand is null)
            {
                _goToDefinitionCommand = new GoToDefinitionCommandAction(_dispatcherService, _omnisharpService, _simpleDocumentService, _codeEditorRepository, _projectWrapper, _fileSystem, _codeAnalysisService, _codeSettingsProjectEndpoint).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpGotoDefinition");
                // Plain F12, with no modifier.
                _goToDefinitionCommand.InputGestures.Add(new KeyGesture(Key.F12));
            }
            return _goToDefinitionCommand;
        }
    }
    public EditActionBase FindAllCommand
    {
        get
        {
            if (_findAllCommand is null)
            {
                // Find and replace are created without WithAnalytics, so they raise no analytics
                // event.
                _findAllCommand = new FindAllCommandAction(_codeFileProjectEndpoint);
                // Ctrl+Shift+F here and Ctrl+Shift+H for replace-all.
                _findAllCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control | ModifierKeys.Shift));
            }

            return _findAllCommand;
        }
    }

    public EditActionBase ReplaceAllCommand
    {
        get
        {
            if (_replaceAllCommand is null)
            {
                _replaceAllCommand = new ReplaceAllCommandAction(_codeFileProjectEndpoint);
                _replaceAllCommand.InputGestures.Add(new KeyGesture(Key.H, ModifierKeys.Control | ModifierKeys.Shift));
            }

            return _replaceAllCommand;
        }
    }

    public EditActionBase ToggleBreakpointCommand
    {
        get
        {
            if (_toggleBreakpointCommand is null)
            {
                // The resource icons service is passed in alongside the breakpoint service.
                _toggleBreakpointCommand = new ToggleBreakpointCommandAction(_dispatcherService, _breakpointDebuggingService, _resourceIconsService).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpToggleBreakpoint");

                // F9 toggles a breakpoint.
                _toggleBreakpointCommand.InputGestures.Add(new KeyGesture(Key.F9));
            }

            return _toggleBreakpointCommand;
        }
    }
    
    public EditActionBase FindAllReferencesCommand
    {
        get
        {
            if (_findAllReferencesCommand is null)
            {
                // Uses _projectEndpoint, unlike the find and replace commands above, which use
                // _codeFileProjectEndpoint.
                _findAllReferencesCommand = new FindAllReferencesCommandAction(_dispatcherService, _omnisharpService, _projectEndpoint, _codeAnalysisService).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpFindAllReferences");
                _findAllReferencesCommand.InputGestures.Add(new KeyGesture(Key.F12, ModifierKeys.Shift));
            }

            return _findAllReferencesCommand;
        }
    }

    public EditActionBase GoToLineCommand
    {
        get
        {
            if (_goToLineCommand is null)
            {
                // Takes the window factory and a view-model factory, so the go-to-line dialog is
                // opened by the action itself.
                _goToLineCommand = new GoToLineCommandAction(_windowFactory, _dispatcherService, _gotoLineViewModelFactory).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpGoToLine");
                _goToLineCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            }

            return _goToLineCommand;
        }
    }
    
    public EditActionBase ShowCodeDocumentationCommand
    {
        get
        {
            if (_showCodeDocumentationCommand is null)
            {
                _showCodeDocumentationCommand = new ShowCodeDocumentationCommandAction(_dispatcherService, _omnisharpService, _codeAnalysisService, _urlService, _assemblyContainer).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpShowCodeDocumentation");
                // F1 with ModifierKeys.None, which is the same as the single-key gesture form used
                // for F12.
                _showCodeDocumentationCommand.InputGestures.Add(new KeyGesture(Key.F1, ModifierKeys.None));
            }

            return _showCodeDocumentationCommand;
        }
    }

    public EditActionBase RenameCommand
    {
        get
        {
            if (_renameCommand is null)
            {
                // Rename receives the message box service in addition to the document and editor
                // services.
                _renameCommand = new RenameCommandAction(_windowFactory, _omnisharpService, _simpleDocumentService, _codeEditorRepository, _dispatcherService, _fileSystem, _codeAnalysisService, _simpleMessageBoxService).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpRename");
                _renameCommand.InputGestures.Add(new KeyGesture(Key.F2));
            }

            return _renameCommand;
        }
    }

    public EditActionBase FormatDocumentCommand
    {
        get
        {
            if (_formatDocumentCommand is null)
            {
                _formatDocumentCommand = new FormatDocumentCommandAction(_omnisharpService, _dispatcherService, _simpleDocumentService, _codeAnalysisService).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpFormatDocument");
                // Ctrl+K, D chord; the string is the display text shown for the gesture.
                _formatDocumentCommand.InputGestures.Add(new MultiKeyGesture(new[] { Key.K, Key.D }, ModifierKeys.Control, "Ctrl+K, D"));
            }

            return _formatDocumentCommand;
        }
    }

    public EditActionBase OpenActionsAndRefactoringCommand
    {
        get
        {
            if (_openActionsAndRefactoring is null)
            {
                // Passing this lets the refactoring action reach the other commands of this
                // instance.
                _openActionsAndRefactoring = new OpenActionsAndRefactoringCommand(
                        _omnisharpService,
                        this,
                        _dispatcherService,
                        _codeEditorRepository,
                        _simpleDocumentService,
                        _codeAnalysisService)
                    .WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpOpenActionsAndRefactoring");
                // Two gestures open the same action, Ctrl+Period and Alt+Enter. Either one
                // triggers it.
                _openActionsAndRefactoring.InputGestures.Add(new KeyGesture(Key.OemPeriod, ModifierKeys.Control));
                _openActionsAndRefactoring.InputGestures.Add(new KeyGesture(Key.Enter, ModifierKeys.Alt));
            }

            return _openActionsAndRefactoring;
        }
    }

    public EditActionBase GenerateCodeCommand
    {
        get
        {
            // Both profile flags must be true. For example, EnableGenerativeAI true and
            // EnableGenerateCode false returns null. This check runs on every read, so even an
            // already cached instance is hidden while a flag is off.
            if (!_profile.GetFlag("EnableGenerativeAI") || !_profile.GetFlag("EnableGenerateCode"))
            {
                return null;
            }
            else if (_generateCodeCommand is null)
            {
                _generateCodeCommand = new ShowCodeGenerationWindowCommandAction(_windowFactory, _dispatcherService, _codeGenerationViewModelFactory).WithAnalytics<EditActionBase>("CodeAutomation.OmnisharpGenerateCode");
                _generateCodeCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control | ModifierKeys.Shift));
            }

            return _generateCodeCommand;
        }
    }

    /// <summary>
    /// The filter runs anew on each enumeration, removing the null that GenerateCodeCommand leaves
    /// when its flags are off.
    /// </summary>
    public IEnumerable<EditActionBase> EditorCommands => _editorCommands.Where(command => command is not null);
}
