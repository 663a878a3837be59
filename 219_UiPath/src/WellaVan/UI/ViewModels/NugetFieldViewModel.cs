/*
 * Holds one feed entry's name and URL for binding, and checks each property against its data
 * annotation attributes. Setters store values through the base SetProperty. ValidateProperty reads
 * the named property by reflection, runs Validator.TryValidateProperty with a context naming that
 * property, and returns the error messages it collects. IsEmpty reports an entry whose fields are
 * both blank.
 */
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace WellaVan.UI.ViewModels
{
    public class NugetFieldViewModel : BindableBaseValidation, IDataErrorInfo
    {
        private string _name;
        private string _url;


        public NugetFieldViewModel() : base(null)
        {

        }

        [Display(Name = "FeedNameCaption", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        [Display(Name = "FeedUrlCaption", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [Uri(ErrorMessageResourceName = "InvalidUrlError", ErrorMessageResourceType = typeof(Resources))]
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                SetProperty(ref _url, value);
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Both fields must be blank for true, so Name "  " with Url null is empty, while a
                // name without a URL is not.
                return string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(Url);
            }
        }

        protected override IEnumerable<string> ValidateProperty(string propertyName)
        {
            // GetProperty returns null for a name that is not a public property, so the GetValue
            // call then throws; propertyName must name a property of this class.
            var value = this.GetType().GetProperty(propertyName).GetValue(this);
            // MemberName selects whose attributes are checked, so "Url" runs both Required and
            // Uri.
            var context = new ValidationContext(this) { MemberName = propertyName };
            var validationResults = new List<ValidationResult>();
            // The returned bool is not used; an empty result list means the value passed every
            // attribute.
            Validator.TryValidateProperty(value, context, validationResults);

            return validationResults.Select(e => e.ErrorMessage);
        }
    }
}
