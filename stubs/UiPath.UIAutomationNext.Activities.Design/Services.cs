// Stand-in for the UI-automation designer library's design-time services (see the csproj): the contracts of the
// message windows, the selection service and builder, the file dialogs and the driver extension
// installer that part 400 is handed. No window or registry is reached here: the host program hands in the
// implementations.
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Recorder.Contracts;

namespace UiPath.UIAutomationNext.Activities.Design.Services.Contracts
{
    /// <summary>Shows the designer's message windows.</summary>
    internal interface IWindowService
    {
        MessageBoxResult Show(IMessageSettings settings);

        void ShowError(string message);

        void ShowWarning(string message);

        void ShowException(string message);
    }

    /// <summary>Shows a message that a validation raises.</summary>
    internal interface IShowMessageCallback
    {
        Task<MessageBoxResult> ShowMessageAsync(IMessageSettings messageSettings);
    }

    /// <summary>Makes a selection over a descriptor provider and the screen events of its selection provider.</summary>
    public interface ISelectionBuilder
    {
        ISelection CreateSelection(SelectionProvider selectionProvider, IDescriptorProviderCore descriptorProvider);
    }

    /// <summary>Runs selections on the screen.</summary>
    public interface IUISelectionService
    {
        Task<ISelectionData> StartSelectionAsync(ISelection selection, UiPath.Shared.Recorder.Main.SelectionOptions options);

        bool IsDebugModeEnabled();

        /// <summary>Shows what the provider's validations found.</summary>
        Task ProcessValidationsAsync(IDescriptorProviderCore descriptorProvider);
    }

    /// <summary>Checks and updates the driver extension of a browser or remote client.</summary>
    public interface IDriverExtensionInstallerService
    {
        /// <summary>Whether the extension is up to date afterwards.</summary>
        Task<bool> UpdateExtensionIfRequiredAsync(ExtensionType extensionType);
    }

    /// <summary>Shows the designer's message boxes.</summary>
    internal interface IMessageBoxService
    {
        MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, string[] buttonLabels = null);

        MessageBoxResult Show(IMessageSettings settings);
    }

    /// <summary>A file dialog's options.</summary>
    public class FileDialogOptions
    {
        public FileDialogOptions(bool isSaveDialog = false, string filter = null, string fileName = null, string title = null, string initialDirectory = null)
        {
            IsSaveDialog = isSaveDialog;
            Filter = filter;
            FileName = fileName;
            Title = title;
            InitialDirectory = initialDirectory;
        }

        public bool IsSaveDialog { get; }

        public string Filter { get; }

        public string FileName { get; set; }

        public string Title { get; }

        public string InitialDirectory { get; }
    }

    /// <summary>A file dialog: shown modally, with the file the user chose.</summary>
    public interface IFileDialog
    {
        string FileName { get; }

        bool? ShowDialog();
    }

    /// <summary>Makes the designer's dialogs.</summary>
    public interface IWindowBuilderService
    {
        IFileDialog CreateFileDialog(FileDialogOptions options);
    }
}
