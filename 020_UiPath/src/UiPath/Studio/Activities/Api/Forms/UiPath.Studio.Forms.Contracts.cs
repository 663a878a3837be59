/*
 * Shared form contracts: constants for file extensions, package probing paths, event names, date
 * formats and window size limits and defaults, plus plain schemas for a form file and a runtime
 * info file. The form.io design properties are immutable and are made through a nested fluent
 * builder, which starts empty or copied from an instance, changes one field per With call and
 * creates a new instance on each Build. A second namespace repeats several of the same extension
 * and folder values under its own constants class.
 */
namespace UiPath.Studio.Activities.Api.Forms
{
    public static class Constants
    {
        /// <summary>
        /// Both probing paths climb two folders and then go into a package content folder; the
        /// first ends with the same segments as PackageContentAnyAnyFolder.
        /// </summary>
        public const string NugetProbingPath = "../../contentFiles/any/any";
        public const string NugetFormsRuntimeProbingPath = "../../content";
        public const string FormExtension = ".uiform";
        public const string HtmlFormExtension = ".html";
        /// <summary>
        /// These two markers are the opening and closing of an HTML comment whose text begins with
        /// the word form.
        /// </summary>
        public const string HtmlStartTag = "<!-- form";
        public const string HtmlEndTag = "-->";
        public const string RuntimeInfoFileName = "FormsRuntime.json";
        public const string PackageContentFolder = "content";
        public const string PackageContentAnyAnyFolder = "contentFiles/any/any";
        public const string FormEventPrefix = "form";
        public const string ClickEvent = "click";
        public const string ChangedEvent = "changed";
        /// <summary>
        /// Equals FormatEventName(FormEventPrefix, "message").
        /// </summary>
        public const string FormMessage = "form.message";
        public const string DateFormat = "MM/dd/yyyy";
        public const string TimeFormat = "HH:mm:ss";
        /// <summary>
        /// The date and time formats joined by a space: month comes before day, and HH gives a
        /// 24-hour clock.
        /// </summary>
        public const string DateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        /// <summary>
        /// Width and height are unsigned, so the valid range runs from 0 to 10000 and cannot go
        /// negative.
        /// </summary>
        public const uint MaxWidthOrHeight = 10000u;
        public const uint MinWidthOrHeight = 0u;
        public const uint DefaultWidth = 800u;
        public const uint DefaultHeight = 600u;
        public const bool DefaultShowInTaskbar = true;
        public const bool DefaultShowMargin = true;
        public const bool DefaultTopMost = false;
        public const double DefaultOpacity = 1d;
        internal const string WebView2NotInstalledUrlFormat = "https://docs.vendor.example/{0}/studio/standalone/20{1}/user-guide/overview-trigger-based-attended-automation";
        public const string FormActivitiesPackage = "UiPath.Form.Activities";

        /// <summary>
        /// Joins the two parts with a dot, so ("form", "click") gives "form.click"; a null part
        /// counts as an empty string, so (null, "click") gives ".click".
        /// </summary>
        public static string FormatEventName(string prefix, string name)
        {
            return prefix + "." + name;
        }
    }
    public sealed class FormDesignProperties
    {
        public string Title { get; set; }
        /// <summary>
        /// The nullable values let a file leave a setting unset rather than storing zero or false.
        /// </summary>
        public uint? Padding { get; set; }
        public uint? Width { get; set; }
        public uint? Height { get; set; }
        public string Theme { get; set; }
        public bool? ShowInTaskbar { get; set; }
        public bool? ShowMargin { get; set; }
        public string CustomStyle { get; set; }
    }
    public class FormFileSchema
    {
        public FormSchemaMetadata Metadata { get; set; }
        public FormDesignProperties DesignProperties { get; set; }
        /// <summary>
        /// The form body stays a raw JSON token, so its structure is not bound to any fixed type
        /// here.
        /// </summary>
        public Newtonsoft.Json.Linq.JToken Data { get; set; }
    }
    public sealed class FormIoDesignProperties
    {
        public string Theme { get; }
        public bool? ShowTriggerButton { get; }
        public string Language { get; }
        public string CustomStyle { get; }
        public System.Collections.Generic.Dictionary<string, string> Translations { get; }
        public FormIoDesignProperties(string theme, bool? showTriggerButton, System.Collections.Generic.Dictionary<string, string> translations, string language, string customStyle)
        {
            Theme = theme;
            ShowTriggerButton = showTriggerButton;
            // The dictionary is stored by reference, so later changes to the caller's dictionary
            // show through this instance.
            Translations = translations;
            Language = language;
            CustomStyle = customStyle;
        }
        public class FormIoDesignPropertiesBuilder
        {
            private string _theme;
            private bool? _showTriggerButton;
            private System.Collections.Generic.Dictionary<string, string> _translations;
            private string _language;
            private string _customStyle;

            public FormIoDesignPropertiesBuilder() { }
            /// <summary>
            /// A null argument leaves every field null, the same as the parameterless constructor.
            /// </summary>
            public FormIoDesignPropertiesBuilder(FormIoDesignProperties properties)
            {
                _theme = properties?.Theme;
                _showTriggerButton = properties?.ShowTriggerButton;
                _translations = properties?.Translations;
                _language = properties?.Language;
                _customStyle = properties?.CustomStyle;
            }
            /// <summary>
            /// Each With method overwrites one field and returns the same builder, so the calls can
            /// be chained in any order.
            /// </summary>
            public FormIoDesignProperties.FormIoDesignPropertiesBuilder WithTheme(string theme)
            {
                _theme = theme;
                return this;
            }
            public FormIoDesignProperties.FormIoDesignPropertiesBuilder WithShowTriggerButton(bool? showTriggerButton)
            {
                _showTriggerButton = showTriggerButton;
                return this;
            }
            public FormIoDesignProperties.FormIoDesignPropertiesBuilder WithTranslations(System.Collections.Generic.Dictionary<string, string> translations)
            {
                _translations = translations;
                return this;
            }
            public FormIoDesignProperties.FormIoDesignPropertiesBuilder WithLanguage(string language)
            {
                _language = language;
                return this;
            }
            public FormIoDesignProperties.FormIoDesignPropertiesBuilder WithCustomStyle(string customStyle)
            {
                _customStyle = customStyle;
                return this;
            }
            /// <summary>
            /// Each call makes a new instance from the current fields, but every instance shares
            /// the builder's translations dictionary.
            /// </summary>
            public FormIoDesignProperties Build()
            {
                return new FormIoDesignProperties(_theme, _showTriggerButton, _translations, _language, _customStyle);
            }
        }
    }
    public class FormsRuntimeInfoSchema
    {
        /// <summary>
        /// Maps string keys to string values; LibrarySources is a plain ordered list of strings.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> IdMap { get; set; }
        public System.Collections.Generic.List<string> LibrarySources { get; set; }
    }
}
namespace UiPath.Studio.Forms.Contracts
{
    public static class FormsConstants
    {
        public const string FormIoFactoryId = "studio.forms.formio";
        public const string FormExtension = ".uiform";
        public const string HtmlFormExtension = ".html";
        public const string FormIconKey = "FileFormDefaultIcon";
        public const string PackageContentFolder = "content";
    }
}
