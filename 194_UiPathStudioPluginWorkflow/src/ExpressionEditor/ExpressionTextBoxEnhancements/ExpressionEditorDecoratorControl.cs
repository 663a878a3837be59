/*
 * Abstract WPF UserControl for decorators around the expression editor, with an abstract Activate
 * hook that each subclass implements. It exposes an IsActive flag that raises PropertyChanged so
 * that bindings can follow it. Only subclasses can set the flag.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public abstract class ExpressionEditorDecoratorControl : UserControl, INotifyPropertyChanged
    {
        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            protected set
            {
                _isActive = value;
                // This fires on every set, even when the value does not change, and
                // CallerMemberName supplies the name IsActive.
                OnPropertyChanged();
            }
        }

        public abstract void Activate();

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
