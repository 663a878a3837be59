/*
 * Base view model for an expression popup button. It keeps the menu provider, the options, the
 * editor and the editor's underlying model property for subclasses. It exposes the menu items they
 * build and raises change notifications for visibility and menu refreshes.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public abstract class BaseExpressionPopupViewModel : NotifyPropertyChangedImpl, IExpressionPopupButtonViewModel, IDisposable
    {
        private bool _isVisible = true;
        protected IExpressionMenuProvider _menuOptionsFactory;
        protected IExpressionPopupButtonOptions _optionsProvider;
        protected IExpressionEditorWrapper _underlyingEditor;
        protected ModelProperty _underlyingModelProperty;

        public abstract IEnumerable<NestedMenuItem> MenuItems { get; }

        public BaseExpressionPopupViewModel(IExpressionMenuProvider menuOptionsFactory, IExpressionPopupButtonOptions optionsProvider, IExpressionEditorWrapper underlyingEditor)
        {
            _menuOptionsFactory = menuOptionsFactory;
            _optionsProvider = optionsProvider;
            _underlyingEditor = underlyingEditor;
            _underlyingModelProperty = underlyingEditor.GetUnderlyingProperty();
        }

        /// <summary>
        /// Starts true, and the setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// Raising PropertyChanged for MenuItems makes bindings re-read the abstract getter.
        /// toolOptionsOnly is ignored here and matters only to overrides.
        /// </summary>
        public virtual void Update(bool toolOptionsOnly = false)
        {
            OnPropertyChanged(nameof(MenuItems));
        }

        public abstract bool TryExecuteDefaultCommand();

        #region IDisposable Support

        private bool _isDisposed = false;

        /// <summary>
        /// Only marks the instance as disposed. Overrides release their own resources, and repeated
        /// calls change nothing in this base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
