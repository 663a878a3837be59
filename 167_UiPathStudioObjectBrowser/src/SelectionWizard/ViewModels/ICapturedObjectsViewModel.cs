/*
 * Declares the view model behind an object capture window, with property-change notifications. It
 * exposes the recorder window, the Studio window handle, the active screen, the selected node, and
 * flags for unsaved changes, validation errors, step confirmation, auto-apply and recording.
 * Callers add apps, screens and elements as CapturedObjectNode items, delete elements by id and
 * host a details control. Loading, selection, recording, saving, closing and setting changes are
 * reported through events.
 */
namespace UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public interface ICapturedObjectsViewModel : INotifyPropertyChanged
    {
        Window RecorderWindow { get; }

        IntPtr StudioWindow { get; }

        CapturedObjectNode ActiveScreen { get; }

        CapturedObjectNode SelectedNode { get; }

        bool HasUnsavedChanges { get; set;  }

        bool HasValidationErrors { get; }

        bool ConfirmEveryStep { get; set; }

        bool AutoApplyChanges { get; set; }
        
        bool IsRecording { get; set; }

        event EventHandler Loaded;

        event EventHandler<bool> SelectionChanged;

        event EventHandler ClearSelection;

        event EventHandler StartRecording;

        event EventHandler StopRecording;

        event EventHandler<TimeSpan> PauseRecording;

        event EventHandler AddingNewScreen;

        /// <summary>
        /// Saving uses Func&lt;Task&gt;, so raising it returns a task that the raiser can await.
        /// </summary>
        event Func<Task> Saving;

        event EventHandler<bool> Closed;

        event EventHandler<bool> ConfirmEveryStepChanged;

        event EventHandler<bool> AutoApplyChangesChanged;

        event EventHandler EnterKeyPressed;

        void AddApp(CapturedObjectNode app);

        void AddScreen(CapturedObjectNode screen);

        void AddElement(CapturedObjectNode element, bool keepParentSelected = false);

        void DeleteElement(string elementId);

        void Close();

        void HostDetailsControl(UserControl ctrl);

        System.Collections.Generic.IEnumerable<CapturedObjectNode> GetRootApps();
    }
}
