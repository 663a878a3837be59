/*
 * Base for view models that raise property change notifications and keep validation errors per
 * property for WPF's INotifyDataErrorInfo. Derived classes call ValidateRule or ValidateRules,
 * which replace one property's errors with the messages of its failed rules and then raise
 * ErrorsChanged so bindings call GetErrors again.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UiPath.TorvaVio.WPF.ViewModels
{
    internal class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// A key is present only while it holds at least one message, because ClearErrors removes
        /// the key and AddError always stores one.
        /// </summary>
        [NotNull]
        private readonly Dictionary<string, List<string>> _errors;

        public ViewModelBase()
        {
            _errors = new Dictionary<string, List<string>>();
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasErrors =>
            _errors.Any(propErrors => propErrors.Value != null && propErrors.Value.Count > 0);

        [CanBeNull]
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name asks for every message of every property; a name with no errors
            // yields null.
            if (!string.IsNullOrEmpty(propertyName))
            {
                _errors.TryGetValue(propertyName, out var errors);
                return errors;
            }

            // ReSharper disable once SuspiciousTypeConversion.Global - .NET allows enumeration even though IEnumerable is string
            return _errors.SelectMany(err => err.Value);
        }

        protected void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Neither ClearErrors nor AddError raises ErrorsChanged, so callers must follow them with
        /// OnErrorsChanged.
        /// </summary>
        protected void ClearErrors([NotNull] string propertyName)
        {
            if (_errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);
            }
        }

        protected void AddError([NotNull] string propertyName, [NotNull] string errorMessage)
        {
            if (!_errors.ContainsKey(propertyName))
            {
                _errors.Add(propertyName, new List<string> { errorMessage });
            }
            else
            {
                _errors[propertyName].Add(errorMessage);
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ValidateRule([NotNull] string target, [NotNull] string error, [NotNull] Func<bool> rule)
        {
            ClearErrors(target);
            if (!rule())
            {
                AddError(target, error);
            }

            OnErrorsChanged(target);
        }

        protected void ValidateRules([NotNull] string target, [NotNull] List<(string error, Func<bool> rule)> rules)
        {
            ClearErrors(target);
            // Every rule runs, so several messages can pile up: with ("Required", false) and ("Too
            // long", true), only Required is stored.
            foreach (var (error, rule) in rules)
            {
                if (!rule())
                {
                    AddError(target, error);
                }
            }

            // Raised even when the stored errors did not change.
            OnErrorsChanged(target);
        }
    }
}
