using System.Collections.Generic;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// The address of a custom feed must be a web address or a folder. Arguments: the address and
    /// whether the custom feed is the chosen one (the address of another feed is not checked).
    /// </summary>
    public class FeedUrlValidationRule : ValidationRule
    {
        public delegate FeedUrlValidationRule Factory(PublishSettingsValidator validator);

        private readonly PublishSettingsValidator _validator;

        public FeedUrlValidationRule(PublishSettingsValidator validator)
        {
            _validator = validator;
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            if (!(GetArgument(propertiesValues, 1) is true))
            {
                return ValidationResult.EmptyResult;
            }

            var error = _validator.GetFeedUrlValidationError(GetArgument(propertiesValues, 0) as string);
            return error == null ? ValidationResult.EmptyResult : ValidationResult.Error(error);
        }
    }
}
