using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// Base of the view models that validate their values: rules are added with the properties whose
    /// change runs them and the properties that show their errors; a change of such a property runs
    /// the rules again and raises ErrorsChanged for the properties whose errors changed.
    /// </summary>
    public abstract class NotifyDataErrorInfoImpl : NotifyPropertyChangedImpl, INotifyDataErrorInfo
    {
        private readonly List<(IValidationRule Rule, IList<string> Triggers, IList<string> ErrorProperties, bool RaiseCommands, bool IsWarning)> _rules = new List<(IValidationRule, IList<string>, IList<string>, bool, bool)>();
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, List<string>> _warnings = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>Whether a rule reports an error; warnings are shown but don't count.</summary>
        public bool HasErrors => _errors.Count > 0 || _notValidated.Count > 0;

        /// <summary>The properties that count as invalid until their rules first run (see <see cref="AddRule(ValidationRule, string, bool)"/>).</summary>
        private readonly HashSet<string> _notValidated = new HashSet<string>();

        /// <summary>Whether no rule reports an error.</summary>
        public virtual bool IsValid => !HasErrors;

        /// <summary>What a rule that gives no result counts as.</summary>
        protected virtual IValidationResult DefaultResult => ValidationResult.EmptyResult;

        public IEnumerable GetErrors(string propertyName)
            => propertyName == null ? Enumerable.Empty<string>() : GetMessages(_errors, propertyName).Concat(GetMessages(_warnings, propertyName));

        /// <summary>
        /// Adds a rule run when one of <paramref name="triggers"/> changes; its errors show on
        /// <paramref name="errorProperties"/>, or on the triggers when none are given. A warning rule's
        /// messages show but leave the view model valid; with <paramref name="executeImmediately"/> the
        /// rule runs at once on the current values.
        /// </summary>
        public void AddRule(IValidationRule rule, IList<string> triggers, IList<string> errorProperties = null, bool isWarning = false, bool executeImmediately = false)
        {
            _rules.Add((rule, triggers, errorProperties ?? triggers, false, isWarning));
            if (executeImmediately)
            {
                ValidateTriggers(triggers);
            }
        }

        /// <summary>
        /// Adds a rule run when one of <paramref name="triggers"/> changes, whose errors show on them;
        /// with <paramref name="withPriority"/> it runs before the rules already added, so its messages come first.
        /// </summary>
        public void AddRule(IValidationRule rule, IEnumerable<string> triggers, bool withPriority)
        {
            var triggerList = triggers.ToList();
            if (withPriority)
            {
                _rules.Insert(0, (rule, triggerList, triggerList, false, false));
            }
            else
            {
                _rules.Add((rule, triggerList, triggerList, false, false));
            }
        }

        /// <summary>
        /// Adds a rule whose errors show on its triggers; with <paramref name="raiseCommandsCanExecuteChanged"/>,
        /// each run of it asks the view model's commands to check again whether they can run.
        /// </summary>
        public void AddRule(IValidationRule rule, IList<string> triggers, bool raiseCommandsCanExecuteChanged)
        {
            _rules.Add((rule, triggers, triggers, raiseCommandsCanExecuteChanged, false));
        }

        /// <summary>
        /// Adds a rule run when the property changes, whose errors show on it; without <paramref name="isValid"/>, the
        /// property counts as invalid (with no message) until its rules first run.
        /// </summary>
        public void AddRule(ValidationRule rule, string trigger, bool isValid = true)
        {
            AddRule(rule, new List<string> { trigger });
            if (!isValid)
            {
                _notValidated.Add(trigger);
            }
        }

        /// <summary>Adds a rule run when one of the properties it reads (its arguments) changes.</summary>
        public void AddRule(ValidationRule rule)
        {
            AddRule(rule, rule.Arguments.ToList());
        }

        public void AddRule(IEnumerable<IValidationRule> rules, IList<string> triggers, IList<string> errorProperties = null, bool isWarning = false)
        {
            foreach (var rule in rules)
            {
                AddRule(rule, triggers, errorProperties, isWarning);
            }
        }

        /// <summary>Adds each rule as <see cref="AddRule(IValidationRule, IList{string}, bool)"/> does.</summary>
        public void AddRule(IEnumerable<IValidationRule> rules, IList<string> triggers, bool raiseCommandsCanExecuteChanged)
        {
            foreach (var rule in rules)
            {
                AddRule(rule, triggers, raiseCommandsCanExecuteChanged);
            }
        }

        /// <summary>Adds rules from outside the view model (such as a behavior's), as <see cref="AddRule(IEnumerable{IValidationRule}, IList{string}, bool)"/>.</summary>
        public void AddRules(IEnumerable<IValidationRule> rules, IList<string> triggers, bool raiseCommandsCanExecuteChanged)
            => AddRule(rules, triggers, raiseCommandsCanExecuteChanged);

        /// <summary>Runs every rule again, as if each of their triggers had changed.</summary>
        public void Validate() => ValidateTriggers(_rules.SelectMany(r => r.Triggers).Distinct().ToList());

        private void ValidateTriggers(IEnumerable<string> triggers)
        {
            foreach (var trigger in triggers)
            {
                Validate(trigger);
            }
        }

        /// <summary>
        /// Runs again every rule that shows its errors where a rule triggered by the property does.
        /// </summary>
        public void Validate(string propertyName)
        {
            var errorProperties = _rules.Where(r => r.Triggers.Contains(propertyName)).SelectMany(r => r.ErrorProperties).Distinct().ToList();
            if (errorProperties.Count == 0)
            {
                return;
            }

            _notValidated.Remove(propertyName);
            _notValidated.ExceptWith(errorProperties);

            var values = GetPropertiesValues();
            foreach (var errorProperty in errorProperties)
            {
                var failed = _rules.Where(r => r.ErrorProperties.Contains(errorProperty))
                    .Select(r => (r.IsWarning, Result: r.Rule.ApplyRule(values) ?? DefaultResult))
                    .Where(r => !r.Result.IsValid)
                    .ToList();
                var errorsChanged = SetMessages(_errors, errorProperty, failed.Where(r => !r.IsWarning).Select(r => r.Result.ToString()).ToList());
                var warningsChanged = SetMessages(_warnings, errorProperty, failed.Where(r => r.IsWarning).Select(r => r.Result.ToString()).ToList());
                if (errorsChanged || warningsChanged)
                {
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(errorProperty));
                }
            }

            if (_rules.Any(r => r.RaiseCommands && r.Triggers.Contains(propertyName)))
            {
                RaiseCommandsCanExecuteChanged();
            }
        }

        /// <summary>Asks the view model's commands to check again whether they can run.</summary>
        protected virtual void RaiseCommandsCanExecuteChanged()
        {
        }

        /// <summary>The values the rules read, by property name.</summary>
        protected virtual Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>();

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            Validate(propertyName);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
            => OnPropertyChanged(((MemberExpression)property.Body).Member.Name);

        private static IEnumerable<string> GetMessages(Dictionary<string, List<string>> messages, string propertyName)
            => messages.TryGetValue(propertyName, out var found) ? found : Enumerable.Empty<string>();

        private static bool SetMessages(Dictionary<string, List<string>> messages, string propertyName, List<string> current)
        {
            messages.TryGetValue(propertyName, out var previous);
            if ((previous ?? new List<string>()).SequenceEqual(current))
            {
                return false;
            }

            if (current.Count == 0)
            {
                messages.Remove(propertyName);
            }
            else
            {
                messages[propertyName] = current;
            }

            return true;
        }
    }
}
