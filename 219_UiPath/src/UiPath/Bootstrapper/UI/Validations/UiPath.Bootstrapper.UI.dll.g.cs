using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;


namespace UiPath.Bootstrapper.UI.Validations {
    /// <summary>
    /// ValidateChildrenAttribute
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple=false)]
    public class ValidateChildrenAttribute : System.ComponentModel.DataAnnotations.ValidationAttribute {
        
        /// <summary>
        /// Validates the specified object.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <param name="validationContext">The <see cref="T:System.ComponentModel.DataAnnotations.ValidationContext" /> object that describes the context where the validation checks are performed.</param>
        /// <returns>
        /// An instance of the <see cref="T:System.ComponentModel.DataAnnotations.ValidationResult" /> class.
        /// </returns>
        protected override System.ComponentModel.DataAnnotations.ValidationResult IsValid(object value, System.ComponentModel.DataAnnotations.ValidationContext validationContext) {
            System.Collections.IEnumerable collection = value as System.Collections.IEnumerable;
            if ((collection == null)) {
                return null;
            }
            System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult> validationResult = new System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult>();
            foreach (object item in collection) {
                System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult> lstValRes = new System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult>();
                System.ComponentModel.DataAnnotations.ValidationContext context = new System.ComponentModel.DataAnnotations.ValidationContext(item, validationContext.ServiceContainer, null);
                System.ComponentModel.DataAnnotations.Validator.TryValidateObject(item, context, lstValRes, true);
                validationResult.AddRange(lstValRes);
                if ((item is UiPath.Bootstrapper.UI.Extensions.BindableBaseValidation)) {
                    (item as UiPath.Bootstrapper.UI.Extensions.BindableBaseValidation).ValidateProperties(true);
                }
            }
            if ((validationResult.Count == 0)) {
                return null;
            }
            return new System.ComponentModel.DataAnnotations.ValidationResult(string.Join(System.Environment.NewLine, validationResult.Select(s => s.ErrorMessage).Distinct<string>()));
        }
    }
    
    /// <summary>
    /// DirectoryPathAttribute
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple=false)]
    public class DirectoryPathAttribute : System.ComponentModel.DataAnnotations.ValidationAttribute {
        
        /// <summary>
        /// Gets or sets a value indicating whether allow empty strings.
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow empty strings]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowEmptyStrings {
            get;
            set;
        }
        
        /// <summary>
        /// Determines whether validation check on the specified value was successful.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if [is valid] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid(object value) {
            string directoryPath = (value as string);
            if (string.IsNullOrWhiteSpace(directoryPath)) {
                return this.AllowEmptyStrings;
            }
            directoryPath = System.Environment.ExpandEnvironmentVariables(directoryPath);
            bool directoryRootPathExists = !string.IsNullOrWhiteSpace(System.IO.Path.GetPathRoot(directoryPath));
            bool hasExtension = System.IO.Path.HasExtension(directoryPath);
            return (directoryRootPathExists && !hasExtension);
        }
    }
    
    /// <summary>
    /// UriAttribute
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple=false)]
    public class UriAttribute : UiPath.Bootstrapper.UI.Validations.ConditionalAttribute {
        
        /// <summary>
        /// Should an empty string considered to be valid value
        /// if <code>true</code> empty strings are considered valid if <code>false</code> empty strings a
        /// re considered invalid
        /// </summary>
        public bool AllowEmptyStrings {
            get;
            set;
        }
        
        /// <summary>
        /// Validates the specified object.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <param name="validationContext">The <see cref="T:System.ComponentModel.DataAnnotations.ValidationContext" /> object that describes the context where the validation checks are performed.</param>
        /// <returns>
        /// An instance of the <see cref="T:System.ComponentModel.DataAnnotations.ValidationResult" /> class.
        /// </returns>
        protected override System.ComponentModel.DataAnnotations.ValidationResult IsValid(object value, System.ComponentModel.DataAnnotations.ValidationContext validationContext) {
            string valueAsString = ((value != null) 
                        ? value.ToString() : null);
            if ((this.AllowEmptyStrings && string.IsNullOrWhiteSpace(valueAsString)) 
                        || (false == this.PerformValidation(validationContext.ObjectInstance))) {
                return System.ComponentModel.DataAnnotations.ValidationResult.Success;
            }
            System.Uri uri;
            if ((false == System.Uri.TryCreate(valueAsString, System.UriKind.Absolute, out uri))) {
                return new System.ComponentModel.DataAnnotations.ValidationResult(this.ErrorMessage);
            }
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }
    
    /// <summary>
    /// ValidationStepAttribute
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple=true)]
    public class ValidationStepAttribute : System.ComponentModel.DataAnnotations.ValidationAttribute {
        
        /// <summary>
        /// Gets or sets the validation step.
        /// </summary>
        /// <value>
        /// The validation step.
        /// </value>
        public string ValidationStep {
            get;
            set;
        }
        
        /// <summary>
        /// Determines whether validation check on the specified value was successful.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if [is valid] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid(object value) {
            return true;
        }
    }
}
