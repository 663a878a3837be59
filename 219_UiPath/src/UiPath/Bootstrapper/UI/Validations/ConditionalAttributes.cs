using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Common;
using UiPath.Common.Validations;

namespace UiPath.Bootstrapper.UI.Validations
{
    /// <summary>
    /// A validation that runs only while the property named by DependentPropertyName holds
    /// TargetValue; with no dependent property it always runs.
    /// </summary>
    public abstract class ConditionalAttribute : ValidationAttribute
    {
        public string DependentPropertyName { get; set; }

        public object TargetValue { get; set; }

        protected bool PerformValidation(object instance)
        {
            if (string.IsNullOrEmpty(DependentPropertyName) || instance == null)
            {
                return true;
            }

            var dependentValue = instance.GetType().GetProperty(DependentPropertyName)?.GetValue(instance);
            return Equals(dependentValue, TargetValue);
        }

        /// <summary>
        /// The attribute's own message where one is given, else the check's message.
        /// </summary>
        protected ValidationResult Fail(string message)
            => new ValidationResult(string.IsNullOrEmpty(ErrorMessage) && string.IsNullOrEmpty(ErrorMessageResourceName) ? message : ErrorMessageString);

        protected ValidationResult Fail(LocalizedString message) => Fail(message.LocalizedValue);
    }

    /// <summary>
    /// Required while the dependent property holds the expected value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class RequiredConditionalAttribute : ConditionalAttribute
    {
        public RequiredConditionalAttribute(string dependentPropertyName, object expectedConditionValue)
        {
            DependentPropertyName = dependentPropertyName;
            TargetValue = expectedConditionValue;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (!PerformValidation(validationContext.ObjectInstance)
                || (value != null && !string.IsNullOrWhiteSpace(value.ToString())))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(ErrorMessageString);
        }
    }

    /// <summary>
    /// The shared checks of the installers: password strength and the characters of a database
    /// name. An empty value is left to the Required attributes when allowEmptyStrings is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class CommonValidationAttribute : ConditionalAttribute
    {
        public const int PasswordMinLength = 8;

        public CommonValidationAttribute(CommonValidationType validationType, bool allowEmptyStrings = false)
        {
            ValidationType = validationType;
            AllowEmptyStrings = allowEmptyStrings;
        }

        public CommonValidationType ValidationType { get; }

        public bool AllowEmptyStrings { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var text = value?.ToString() ?? string.Empty;
            if ((AllowEmptyStrings && string.IsNullOrEmpty(text)) || !PerformValidation(validationContext.ObjectInstance))
            {
                return ValidationResult.Success;
            }

            switch (ValidationType)
            {
                case CommonValidationType.Password:
                    return GetPasswordStatus(text) switch
                    {
                        PasswordStatus.TooShort => Fail(Common.Resources.Strings.ThePasswordIsTooShort),
                        PasswordStatus.NoLowerCase => Fail(Common.Resources.Strings.ThePasswordDoesNotContainAnyLowercase),
                        PasswordStatus.NoDigit => Fail(Common.Resources.Strings.ThePasswordDoesNotContainAnyDigit),
                        _ => ValidationResult.Success,
                    };
                case CommonValidationType.DatabaseName:
                    return new SqlValidator().ValidCharactersInDatabaseName(text, out var error)
                        ? ValidationResult.Success
                        : Fail(error);
                default:
                    return ValidationResult.Success;
            }
        }

        public static PasswordStatus GetPasswordStatus(string password)
        {
            if (password.Length < PasswordMinLength)
            {
                return PasswordStatus.TooShort;
            }

            if (!password.Any(char.IsLower))
            {
                return PasswordStatus.NoLowerCase;
            }

            return password.Any(char.IsDigit) ? PasswordStatus.Valid : PasswordStatus.NoDigit;
        }
    }

    /// <summary>
    /// A host name (or, where allowed, an IPv4 address); with AllowMultipleValues a comma
    /// separated list of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class HostNameAttribute : ConditionalAttribute
    {
        public bool AllowIPv4 { get; set; }

        public bool AllowMultipleValues { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var text = value?.ToString();
            if (string.IsNullOrWhiteSpace(text) || !PerformValidation(validationContext.ObjectInstance))
            {
                return ValidationResult.Success;
            }

            var hosts = AllowMultipleValues ? text.Split(',').Select(h => h.Trim()) : new[] { text.Trim() };
            foreach (var host in hosts)
            {
                var kind = Uri.CheckHostName(host);
                if (!(kind == UriHostNameType.Dns || (AllowIPv4 && kind == UriHostNameType.IPv4)))
                {
                    return Fail(Common.Resources.Strings.GetInvalidHostName(host));
                }
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// A port for an HTTPS site; free on this machine when the property named by
    /// CheckAvailabilityPropertyName is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class WebsitePortAttribute : ConditionalAttribute
    {
        public string CheckAvailabilityPropertyName { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance;
            if (!PerformValidation(instance))
            {
                return ValidationResult.Success;
            }

            var checkAvailability = !string.IsNullOrEmpty(CheckAvailabilityPropertyName)
                && instance.GetType().GetProperty(CheckAvailabilityPropertyName)?.GetValue(instance) is true;

            return IisValidator.ValidatePort(value?.ToString(), checkAvailability, out var error) == PortStatus.Valid
                ? ValidationResult.Success
                : Fail(error);
        }
    }

    /// <summary>
    /// A storage location in its connection-string form: key=value pairs separated by ';'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class StorageLocationFormatAttribute : ConditionalAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var text = value?.ToString();
            if (string.IsNullOrWhiteSpace(text) || !PerformValidation(validationContext.ObjectInstance))
            {
                return ValidationResult.Success;
            }

            var wellFormed = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(pair => !string.IsNullOrWhiteSpace(pair))
                .All(pair => pair.IndexOf('=') > 0 && !string.IsNullOrWhiteSpace(pair.Substring(0, pair.IndexOf('='))));

            return wellFormed ? ValidationResult.Success : Fail(string.Format(Resources.InvalidParameterFormat, validationContext.DisplayName));
        }
    }

    /// <summary>
    /// Marks a property that is validated again on upgrade, not only on install.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ValidateAtUpgrade : Attribute
    {
    }
}
