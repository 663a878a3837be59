/*
 * Short string IDs for the builder's operations, separators and quantifiers. RegExPart,
 * RegExPartInfo and RegExQuantifier use them as dictionary keys and in switch cases, and
 * serialized parts store them in OperationID and QuantifierID, so each value must stay unique and
 * unchanged.
 */
namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class Constants
    {
        public const string HelpPageURL = "https://help.example/docs/regex-builder-wizard";
        public const string Literal = "LIT";
        public const string Digit = "DIG";
        public const string OneOf = "ONEOF";
        public const string NotOneOf = "NONEOF";
        public const string Anything = "ANYTHING";
        public const string AnyWordCharacter = "ANYWCHAR";
        public const string Whitespace = "WHITESP";
        public const string StartsWith = "ST";
        public const string EndsWith = "END";
        /// <summary>
        /// AdvancedSep and TemplatesSep are separator entries rather than operations; the maps give
        /// them dashes or empty texts.
        /// </summary>
        public const string AdvancedSep = "ASEP";
        public const string Advanced = "ADV";
        public const string TemplatesSep = "TSEP";
        public const string Email = "EMAIL";
        public const string Url = "URL";
        public const string USDate = "USDATE";
        public const string USPhone = "USPHONE";
        public const string Any = "ANY";
        public const string AtLeastOne = "OOM";
        public const string ZeroOrOne = "ZOO";
        public const string Exactly = "EXT";
        public const string BetweenXAndY = "BXYT";
    }
}
