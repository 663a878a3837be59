/*
 * Describes, for display, each operation the builder offers. Sixteen operation IDs key six
 * parallel tables, which give a display name, an explanation, a short example pattern, and a
 * sample text split into left, middle and right pieces. The constructor copies each table's entry
 * for one ID into bindable properties, adds the operation text passed in, and starts the object
 * unselected. An ID must appear in all six tables, or construction throws KeyNotFoundException.
 * The ASEP and TSEP rows hold dashes or empty strings instead of content.
 */
using System.Collections.Generic;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    internal class RegExPartInfo : SerializableViewModel
    {
        /// <summary>
        /// Uses the same IDs as RegExPart.OperationIDToNameMapper, but the separator rows use
        /// longer dash strings.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToName = new Dictionary<string, string>
        {
            { "LIT",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_LiteralOperationName },
            { "DIG",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_DigitOperationName },
            { "ONEOF",      Properties.UiPath_IntelligentOCR_Activities_Design.Regex_OneOfOperationName },
            { "NONEOF",     Properties.UiPath_IntelligentOCR_Activities_Design.Regex_NotOneOfOperationName },
            { "ANYTHING",   Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AnythingOperationName },
            { "ANYWCHAR",   Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AnyWordCharacterOperationName },
            { "WHITESP",    Properties.UiPath_IntelligentOCR_Activities_Design.Regex_WhitespaceOperationName },
            { "ST",         Properties.UiPath_IntelligentOCR_Activities_Design.Regex_StartsWithOperationName },
            { "END",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_EndsWithOperationName },
            { "ASEP",       "---------------------------"},
            { "ADV",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AdvancedOperationName },
            { "TSEP",       "---------------------------"},
            { "EMAIL",      Properties.UiPath_IntelligentOCR_Activities_Design.Regex_EmailOperationName },
            { "URL",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_UrlOperationName },
            { "USDATE",     Properties.UiPath_IntelligentOCR_Activities_Design.Regex_USDateOperationName },
            { "USPHONE",    Properties.UiPath_IntelligentOCR_Activities_Design.Regex_USPhoneOperationName },
        };

        /// <summary>
        /// Explanations come from resources; the two separator rows are empty.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ExplanationMapper = new Dictionary<string, string>
        {
            { "LIT",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_LiteralExplanation },
            { "DIG",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_DigitExplanation },
            { "ONEOF",      Properties.UiPath_IntelligentOCR_Activities_Design.Regex_OneOfExplanation },
            { "NONEOF",     Properties.UiPath_IntelligentOCR_Activities_Design.Regex_NotOneOfExplanation },
            { "ANYTHING",   Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AnythingExplanation },
            { "ANYWCHAR",   Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AnyWordCharacterExplanation },
            { "WHITESP",    Properties.UiPath_IntelligentOCR_Activities_Design.Regex_WhitespaceExplanation },
            { "ST",         Properties.UiPath_IntelligentOCR_Activities_Design.Regex_StartsWithExplanation },
            { "END",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_EndsWithExplanation},
            { "ASEP",       ""},
            { "ADV",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_AdvancedExplanation},
            { "TSEP",       ""},
            { "EMAIL",      Properties.UiPath_IntelligentOCR_Activities_Design.Regex_EmailExplanation},
            { "URL",        Properties.UiPath_IntelligentOCR_Activities_Design.Regex_UrlExplanation},
            { "USDATE",     Properties.UiPath_IntelligentOCR_Activities_Design.Regex_USDateExplanation},
            { "USPHONE",    Properties.UiPath_IntelligentOCR_Activities_Design.Regex_USPhoneExplanation},
        };

        /// <summary>
        /// Short example patterns. EMAIL, URL, USDATE, USPHONE and the separators have none and map
        /// to an empty string.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> RegexExampleMapper = new Dictionary<string, string>
        {
            { "LIT",        "(abc)" },
            { "DIG",        "\\d" },
            { "ONEOF",      "[abc]" },
            { "NONEOF",     "[^abc]" },
            { "ANYTHING",   "." },
            { "ANYWCHAR",   "\\w" },
            { "WHITESP",    "\\s" },
            { "ST",         "^abc" },
            { "END",        "abc$" },
            { "ASEP",       "" },
            { "ADV",    "(\\d){2,3}" },
            { "TSEP",       "" },
            { "EMAIL",      "" },
            { "URL",        "" },
            { "USDATE",     "" },
            { "USPHONE",    "" },
        };

        /// <summary>
        /// Left piece of each sample. Joined with the TestTextMapper and TestTextRightMapper
        /// entries for the same ID, the pieces read as one line, for example "bca abc 123" for LIT,
        /// where the example "(abc)" matches only at the middle piece.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextLeftMapper = new Dictionary<string, string>
        {
            { "LIT",        "bca " },
            { "DIG",        "abc " },
            { "ONEOF",      "d3! " },
            { "NONEOF",     "bac" },
            { "ANYTHING",   "" },
            { "ANYWCHAR",   "%^ " },
            { "WHITESP",    "%^ca4" },
            { "ST",         "" },
            { "END",        "%^ca4" },
            { "ASEP",       "" },
            { "ADV",        "abc " },
            { "TSEP",       "" },
            { "EMAIL",      "afj " },
            { "URL",        "4kn " },
            { "USDATE",     "in " },
            { "USPHONE",    "is " },
        };

        /// <summary>
        /// Middle piece of each sample, where the ID's example pattern matches. For DIG, "\d"
        /// matches each digit of "1234" and no character of "abc " or " #_!".
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextMapper = new Dictionary<string, string>
        {
            { "LIT",        "abc" },
            { "DIG",        "1234" },
            { "ONEOF",      "cbbac" },
            { "NONEOF",     "%2F3  " },
            { "ANYTHING",   "sjakl^&_4cs4" },
            { "ANYWCHAR",   "sjakl_4cs4" },
            { "WHITESP",    "  " },
            { "ST",         "abc" },
            { "END",        "abc" },
            { "ASEP",       "" },
            { "ADV",    "42" },
            { "TSEP",       "" },
            { "EMAIL",      "name.surname@smth.com" },
            { "URL",        "http://www.foobar.cs.com" },
            { "USDATE",     "January 26 1995" },
            { "USPHONE",    "1-(123)-123-1234" },
        };

        /// <summary>
        /// Right piece of each sample. For ONEOF, " %2F3" contains no a, b or c, so "[abc]" matches
        /// nothing outside the middle "cbbac".
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextRightMapper = new Dictionary<string, string>
        {
            { "LIT",        " 123" },
            { "DIG",        " #_!" },
            { "ONEOF",      " %2F3" },
            { "NONEOF",     "caab" },
            { "ANYTHING",   "" },
            { "ANYWCHAR",   " &" },
            { "WHITESP",    "c123sa" },
            { "ST",         "%^ca4" },
            { "END",        "" },
            { "ASEP",       "" },
            { "ADV",    " &d4" },
            { "TSEP",       "" },
            { "EMAIL",      "k_dw" },
            { "URL",        "8csq7_" },
            { "USDATE",     " was the" },
            { "USPHONE",    " and ..." },
        };

        /// <summary>
        /// Backing fields for the bindable properties below. They are written through SetIfChanged
        /// everywhere except the constructor.
        /// </summary>
        private string _id;
        private string _name;
        private string _text;
        private string _explanation;
        private string _regexExample;
        private string _testText;
        private string _testTextLeft;
        private string _testTextRight;
        private bool _isSelectable;

        public string OperationID
        {
            get => _id;
            set => SetIfChanged(value, ref _id);
        }

        /// <summary>
        /// Filled from OperationIDToName at construction. Changing OperationID later does not
        /// refresh this property or the other table-derived properties.
        /// </summary>
        public string OperationDisplayName
        {
            get => _name;
            set => SetIfChanged(value, ref _name);
        }

        /// <summary>
        /// The only value the constructor takes from its caller instead of from the tables.
        /// </summary>
        public string OperationText
        {
            get => _text;
            set => SetIfChanged(value, ref _text);
        }

        public string Explanation
        {
            get => _explanation;
            set => SetIfChanged(value, ref _explanation);
        }

        public string RegexExample
        {
            get => _regexExample;
            set => SetIfChanged(value, ref _regexExample);
        }

        public string TestText
        {
            get => _testText;
            set => SetIfChanged(value, ref _testText);
        }

        public string TestTextLeft
        {
            get => _testTextLeft;
            set => SetIfChanged(value, ref _testTextLeft);
        }

        public string TestTextRight
        {
            get => _testTextRight;
            set => SetIfChanged(value, ref _testTextRight);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetIfChanged(value, ref _isSelectable);
        }

        /// <summary>
        /// id must be a key in all six tables, otherwise the first lookup that fails throws
        /// KeyNotFoundException. text is stored as given.
        /// </summary>
        public RegExPartInfo(string id, string text)
        {
            _id                     = id;
            _text                   = text;

            _name                   = OperationIDToName[id];
            _explanation            = ExplanationMapper[id];
            _regexExample           = RegexExampleMapper[id];
            _testText               = TestTextMapper[id];
            _testTextLeft           = TestTextLeftMapper[id];
            _testTextRight          = TestTextRightMapper[id];
            // Every info object starts out not selectable.
            _isSelectable           = false;
        }
    }
}
