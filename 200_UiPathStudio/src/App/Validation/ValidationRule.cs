using System;
using System.Collections.Generic;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A check of a view model's values, handed them by property name.
    /// </summary>
    public interface IValidationRule
    {
        IValidationResult ApplyRule(Dictionary<string, object> propertiesValues);
    }

    /// <summary>
    /// A rule made of a check, which reads its arguments (property names) from the values.
    /// </summary>
    public class ValidationRule : IValidationRule
    {
        private readonly Func<Dictionary<string, object>, IValidationResult> _check;

        protected ValidationRule()
        {
        }

        public ValidationRule(Func<Dictionary<string, object>, IValidationResult> check)
        {
            _check = check;
        }

        /// <summary>The name the checked property is shown under in the rule's messages (null: its own).</summary>
        public string PropertyDisplayName { get; internal set; }

        /// <summary>The check, reading the properties named.</summary>
        public ValidationRule(Func<Dictionary<string, object>, IValidationResult> check, params string[] arguments)
            : this(check)
        {
            Arguments = arguments ?? Array.Empty<string>();
        }

        /// <summary>The names of the properties the rule reads, in the order it reads them.</summary>
        public IReadOnlyList<string> Arguments { get; private set; } = Array.Empty<string>();

        /// <summary>A copy of the rule that reads the given properties; a null name is a value the rule does without.</summary>
        public ValidationRule WithArguments(params string[] arguments)
        {
            var rule = (ValidationRule)MemberwiseClone();
            rule.Arguments = arguments ?? Array.Empty<string>();
            return rule;
        }

        public virtual IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
            => _check?.Invoke(propertiesValues) ?? ValidationResult.EmptyResult;

        /// <summary>The value of the argument at the index; null when it is not given.</summary>
        protected object GetArgument(Dictionary<string, object> propertiesValues, int index)
            => index < Arguments.Count && Arguments[index] != null && propertiesValues.TryGetValue(Arguments[index], out var value) ? value : null;
    }

    public static class ValidationRuleDisplayNameExtensions
    {
        /// <summary>A copy of the rule that reads the given property, shown to the user under <paramref name="propertyDisplayName"/>.</summary>
        public static ValidationRule WithArguments(this ValidationRule rule, string argument, string propertyDisplayName)
        {
            var copy = rule.WithArguments(new[] { argument });
            copy.PropertyDisplayName = propertyDisplayName;
            return copy;
        }

        /// <summary>A copy of the rule that reads the given properties, the first shown under <paramref name="propertyDisplayName"/>.</summary>
        public static ValidationRule WithArguments(this ValidationRule rule, string argument, string otherArgument, string propertyDisplayName)
        {
            var copy = rule.WithArguments(new[] { argument, otherArgument });
            copy.PropertyDisplayName = propertyDisplayName;
            return copy;
        }
    }
}
