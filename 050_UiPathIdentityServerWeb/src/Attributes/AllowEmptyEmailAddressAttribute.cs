/*
 * Validates email addresses like EmailAddressAttribute, but when AllowEmptyValue is set an exactly
 * empty string also passes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Attributes
{
    /// <summary>
    /// EmailAddressAttribute which allows to pass empty strings (handy for PATCH requests)
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AllowEmptyEmailAddressAttribute : DataTypeAttribute
    {
        public bool AllowEmptyValue { get; set; }

        private readonly EmailAddressAttribute _wrappedAttribute = new EmailAddressAttribute();

        public AllowEmptyEmailAddressAttribute(bool allowEmptyValue) : base(DataType.EmailAddress)
        {
            AllowEmptyValue = allowEmptyValue;
        }

        public override bool IsValid(object value)
        {
            // Only string.Empty is exempt, so a whitespace string such as " " still goes through
            // the email check, and null goes to the wrapped attribute, which accepts it.
            if (AllowEmptyValue && value is string && (string)value == string.Empty)
                return true;

            return _wrappedAttribute.IsValid(value);
        }
    }
}
