/*
 * Base view model for one dropdown menu entry. It holds the text, tooltip, icon keys and
 * visibility, and routes its command to ExecuteCommand, which derived entries override. The
 * command can run only while IsSelected is false, and a selected entry reports itself as hidden.
 */
using System;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using System.Windows.Input;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.ViewModels
{
    /// <summary>
    /// Represents a menu entry 
    /// </summary>
    internal class DropdownEntryViewModel : BaseViewModel
    {
        #region Private members

        private readonly UiPath.Shared.Activities.Design.Command _toggleIndicateModeCommand;

        private string _text;

        private string _toolTip;

        private bool _isVisible;

        #endregion

        #region Constructors

        public DropdownEntryViewModel(string text)
        {
            this.Text = text;
            // The command starts ExecuteCommand without awaiting it.
            _toggleIndicateModeCommand = new UiPath.Shared.Activities.Design.Command(execute: () => ExecuteCommand().DoNotAwait(), canExecute: () => !IsSelected);
        }

        #endregion

        #region Properties

        public ICommand ToggleIndicateModeCommand => _toggleIndicateModeCommand;

        public string IconKey { get; set; }

        /// <summary>
        /// Every occurrence of "Icon" is replaced, so "CopyIcon" gives "CopyDisabledIcon".
        /// </summary>
        public string DisabledIconKey => IconKey.Replace("Icon", "DisabledIcon");

        public virtual bool IsSelected => false;

        public bool IsVisible
        {
            get => _isVisible && !IsSelected;
            set => SetIfChanged(value, ref this._isVisible);
        }

        public string Text
        {
            get => _text;
            protected set => SetIfChanged(value, ref this._text);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => SetIfChanged(value, ref this._toolTip);
        }

        /// <summary>
        /// Spaces are removed from Text, so "Copy Text" gives "CopyTextDropdownButton".
        /// </summary>
        public string AutomationId => Text.Replace(" ", "") + "DropdownButton";

        #endregion

        #region Protected members

        protected virtual Task ExecuteCommand() => Task.CompletedTask;

        #endregion
    }
}
