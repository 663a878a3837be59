/*
 * Describes an operation for display: its ID and name, the text passed in, an explanation, an
 * example pattern and a three-piece sample text. The values come from six static maps keyed by the
 * operation IDs in Constants, each holding the same sixteen keys, the two separators included.
 * Properties notify bindings through BaseModel, and IsSelectable is the only value taken from
 * neither a map nor a constructor argument.
 */
using System.Collections.Generic;
using Properties = global::UiPath.Activities.System.Properties.UiPath_System_Activities;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class RegExPartInfo : BaseModel
    {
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
            get
            {
                return _id;
            }
            set
            {
                SetIfChanged(value, ref _id);
            }
        }

        public string OperationDisplayName
        {
            get
            {
                return _name;
            }
            set
            {
                SetIfChanged(value, ref _name);
            }
        }

        /// <summary>
        /// The only value supplied by the caller rather than by a map.
        /// </summary>
        public string OperationText
        {
            get
            {
                return _text;
            }
            set
            {
                SetIfChanged(value, ref _text);
            }
        }

        public string Explanation
        {
            get
            {
                return _explanation;
            }
            set
            {
                SetIfChanged(value, ref _explanation);
            }
        }

        public string RegexExample
        {
            get
            {
                return _regexExample;
            }
            set
            {
                SetIfChanged(value, ref _regexExample);
            }
        }

        public string TestText
        {
            get
            {
                return _testText;
            }
            set
            {
                SetIfChanged(value, ref _testText);
            }
        }
        public string TestTextLeft
        {
            get
            {
                return _testTextLeft;
            }
            set
            {
                SetIfChanged(value, ref _testTextLeft);
            }
        }

        public string TestTextRight
        {
            get
            {
                return _testTextRight;
            }
            set
            {
                SetIfChanged(value, ref _testTextRight);
            }
        }

        public bool IsSelectable
        {
            get
            {
                return _isSelectable;
            }
            set
            {
                SetIfChanged(value, ref _isSelectable);
            }
        }

        /// <summary>
        /// Every lookup uses the dictionary indexer, so an ID missing from any of the six maps
        /// throws KeyNotFoundException; a new operation must be added to all of them. Fields are
        /// set directly, so construction raises no notifications.
        /// </summary>
        public RegExPartInfo(string id, string text)
        {
            _id = id;
            _text = text;
            _name = OperationIDToName[id];
            _explanation = ExplanationMapper[id];
            _regexExample = RegexExampleMapper[id];
            _testText = TestTextMapper[id];
            _testTextLeft = TestTextLeftMapper[id];
            _testTextRight = TestTextRightMapper[id];
            // Starts false for every entry, separators included; the constructor takes no argument
            // for it.
            _isSelectable = false;
        }

        /// <summary>
        /// Display names per operation ID; the two separator IDs get a line of dashes instead of a
        /// localized name.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToName = new Dictionary<string, string>()
        {
            { Constants.Literal, Properties.LiteralOperationName },
            { Constants.Digit, Properties.DigitOperationName },
            { Constants.OneOf, Properties.OneOfOperationName },
            { Constants.NotOneOf, Properties.NotOneOfOperationName },
            { Constants.Anything, Properties.AnythingOperationName },
            { Constants.AnyWordCharacter, Properties.AnyWordCharacterOperationName },
            { Constants.Whitespace, Properties.WhitespaceOperationName },
            { Constants.StartsWith, Properties.StartsWithOperationName },
            { Constants.EndsWith, Properties.EndsWithOperationName },
            { Constants.AdvancedSep, "---------------------------" },
            { Constants.Advanced, Properties.AdvancedOperationName },
            { Constants.TemplatesSep, "---------------------------" },
            { Constants.Email, Properties.EmailOperationName },
            { Constants.Url, Properties.UrlOperationName },
            { Constants.USDate, Properties.USDateOperationName },
            { Constants.USPhone, Properties.USPhoneOperationName }
        };

        /// <summary>
        /// Localized explanation per operation; both separators have an empty explanation.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ExplanationMapper = new Dictionary<string, string>()
        {
            { Constants.Literal, Properties.LiteralExplanation },
            { Constants.Digit, Properties.DigitExplanation },
            { Constants.OneOf, Properties.OneOfExplanation },
            { Constants.NotOneOf, Properties.NotOneOfExplanation },
            { Constants.Anything, Properties.AnythingExplanation },
            { Constants.AnyWordCharacter, Properties.AnyWordCharacterExplanation },
            { Constants.Whitespace, Properties.WhitespaceExplanation },
            { Constants.StartsWith, Properties.StartsWithExplanation },
            { Constants.EndsWith, Properties.EndsWithExplanation },
            { Constants.AdvancedSep, "" },
            { Constants.Advanced, Properties.AdvancedExplanation },
            { Constants.TemplatesSep, "" },
            { Constants.Email, Properties.EmailExplanation },
            { Constants.Url, Properties.UrlExplanation },
            { Constants.USDate, Properties.USDateExplanation },
            { Constants.USPhone, Properties.USPhoneExplanation }
        };

        /// <summary>
        /// Example pattern per operation, written as verbatim strings so backslashes stay literal,
        /// e.g. Digit shows \d. The separators and the Email, Url, USDate and USPhone templates
        /// have no example and map to empty strings.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> RegexExampleMapper = new Dictionary<string, string>()
        {
            { Constants.Literal, @"(abc)" },
            { Constants.Digit, @"\d" },
            { Constants.OneOf, @"[abc]" },
            { Constants.NotOneOf, @"[^abc]" },
            { Constants.Anything, @"." },
            { Constants.AnyWordCharacter, @"\w" },
            { Constants.Whitespace, @"\s" },
            { Constants.StartsWith, @"^abc" },
            { Constants.EndsWith, @"abc$" },
            { Constants.AdvancedSep, "" },
            { Constants.Advanced, @"(\d){2,3}" },
            { Constants.TemplatesSep, "" },
            { Constants.Email, "" },
            { Constants.Url, "" },
            { Constants.USDate, "" },
            { Constants.USPhone, "" }
        };

        /// <summary>
        /// Text before the sample match; Left, TestText and Right together form one sample line,
        /// e.g. Digit gives "abc ", "1234" and " #_!", where \d matches only the middle piece.
        /// Anything and StartsWith have an empty left piece, and EndsWith has an empty right one.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextLeftMapper = new Dictionary<string, string>()
        {
            { Constants.Literal, "bca " },
            { Constants.Digit, "abc " },
            { Constants.OneOf, "d3! " },
            { Constants.NotOneOf, "bac" },
            { Constants.Anything, "" },
            { Constants.AnyWordCharacter, "%^ " },
            { Constants.Whitespace, "%^ca4" },
            { Constants.StartsWith, "" },
            { Constants.EndsWith, "%^ca4" },
            { Constants.AdvancedSep, "" },
            { Constants.Advanced, "abc " },
            { Constants.TemplatesSep, "" },
            { Constants.Email, "afj " },
            { Constants.Url, "4kn " },
            { Constants.USDate, "in " },
            { Constants.USPhone, "is " }
        };

        /// <summary>
        /// Middle piece of the sample line, the part an operation's example pattern matches; e.g.
        /// the Advanced example (\d){2,3} matches "42" but not the single digit in " &amp;d4".
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextMapper = new Dictionary<string, string>()
        {
            { Constants.Literal, "abc" },
            { Constants.Digit, "1234" },
            { Constants.OneOf, "cbbac" },
            { Constants.NotOneOf, "%2F3  " },
            { Constants.Anything, "sjakl^&_4cs4" },
            { Constants.AnyWordCharacter, "sjakl_4cs4" },
            { Constants.Whitespace, "  " },
            { Constants.StartsWith, "abc" },
            { Constants.EndsWith, "abc" },
            { Constants.AdvancedSep, "" },
            { Constants.Advanced, "42" },
            { Constants.TemplatesSep, "" },
            { Constants.Email, "name.surname@smth.com" },
            { Constants.Url, "http://www.foobar.cs.com" },
            { Constants.USDate, "January 26 1995" },
            { Constants.USPhone, "1-(123)-123-1234" }
        };

        /// <summary>
        /// Text after the sample match; joined with the other two pieces, Whitespace's sample reads
        /// "%^ca4  c123sa", where \s matches only the two middle spaces.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextRightMapper = new Dictionary<string, string>()
        {
            { Constants.Literal, " 123" },
            { Constants.Digit, " #_!" },
            { Constants.OneOf, " %2F3" },
            { Constants.NotOneOf, "caab" },
            { Constants.Anything, "" },
            { Constants.AnyWordCharacter, " &" },
            { Constants.Whitespace, "c123sa" },
            { Constants.StartsWith, "%^ca4" },
            { Constants.EndsWith, "" },
            { Constants.AdvancedSep, "" },
            { Constants.Advanced, " &d4" },
            { Constants.TemplatesSep, "" },
            { Constants.Email, "k_dw" },
            { Constants.Url, "8csq7_" },
            { Constants.USDate, " was the" },
            { Constants.USPhone, " and ..." }
        };
    }
}
