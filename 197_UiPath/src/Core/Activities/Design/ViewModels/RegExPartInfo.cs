/*
 * Describes one entry of the regex builder's operation list. Six static tables, all keyed by the
 * same sixteen IDs from Constants, give each operation a localized display name, a localized
 * explanation, an example pattern and three sample strings. The constructor copies each table's
 * value for the given ID into the instance. The bound properties then let views read or change
 * those copies, with change notification through the inherited SetIfChanged.
 */
using System.Collections.Generic;
using UiPath.Activities.System.Design.Properties;

namespace UiPath.Core.Activities.Design.ViewModels
{
    /// <summary>
    /// Every property setter calls the inherited SetIfChanged with its backing field passed by
    /// reference.
    /// </summary>
    public class RegExPartInfo : BaseModel
    {
        /// <summary>
        /// Display names come from the localized design resources, except the two separator IDs,
        /// which get literal dashes so they read as dividers rather than operations.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToName = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                UiPath_System_Activities_Design.LiteralOperationName
            },
            {
                Constants.Digit,
                UiPath_System_Activities_Design.DigitOperationName
            },
            {
                Constants.OneOf,
                UiPath_System_Activities_Design.OneOfOperationName
            },
            {
                Constants.NotOneOf,
                UiPath_System_Activities_Design.NotOneOfOperationName
            },
            {
                Constants.Anything,
                UiPath_System_Activities_Design.AnythingOperationName
            },
            {
                Constants.AnyWordCharacter,
                UiPath_System_Activities_Design.AnyWordCharacterOperationName
            },
            {
                Constants.Whitespace,
                UiPath_System_Activities_Design.WhitespaceOperationName
            },
            {
                Constants.StartsWith,
                UiPath_System_Activities_Design.StartsWithOperationName
            },
            {
                Constants.EndsWith,
                UiPath_System_Activities_Design.EndsWithOperationName
            },
            {
                Constants.AdvancedSep,
                "---------------------------"
            },
            {
                Constants.Advanced,
                UiPath_System_Activities_Design.AdvancedOperationName
            },
            {
                Constants.TemplatesSep,
                "---------------------------"
            },
            {
                Constants.Email,
                UiPath_System_Activities_Design.EmailOperationName
            },
            {
                Constants.Url,
                UiPath_System_Activities_Design.UrlOperationName
            },
            {
                Constants.USDate,
                UiPath_System_Activities_Design.USDateOperationName
            },
            {
                Constants.USPhone,
                UiPath_System_Activities_Design.USPhoneOperationName
            },
        };

        /// <summary>
        /// Separators map to string.Empty here and in the example and sample tables, so an entry
        /// built for a separator carries no explanation or sample.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ExplanationMapper = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                UiPath_System_Activities_Design.LiteralExplanation
            },
            {
                Constants.Digit,
                UiPath_System_Activities_Design.DigitExplanation
            },
            {
                Constants.OneOf,
                UiPath_System_Activities_Design.OneOfExplanation
            },
            {
                Constants.NotOneOf,
                UiPath_System_Activities_Design.NotOneOfExplanation
            },
            {
                Constants.Anything,
                UiPath_System_Activities_Design.AnythingExplanation
            },
            {
                Constants.AnyWordCharacter,
                UiPath_System_Activities_Design.AnyWordCharacterExplanation
            },
            {
                Constants.Whitespace,
                UiPath_System_Activities_Design.WhitespaceExplanation
            },
            {
                Constants.StartsWith,
                UiPath_System_Activities_Design.StartsWithExplanation
            },
            {
                Constants.EndsWith,
                UiPath_System_Activities_Design.EndsWithExplanation
            },
            {
                Constants.AdvancedSep,
                string.Empty
            },
            {
                Constants.Advanced,
                UiPath_System_Activities_Design.AdvancedExplanation
            },
            {
                Constants.TemplatesSep,
                string.Empty
            },
            {
                Constants.Email,
                UiPath_System_Activities_Design.EmailExplanation
            },
            {
                Constants.Url,
                UiPath_System_Activities_Design.UrlExplanation
            },
            {
                Constants.USDate,
                UiPath_System_Activities_Design.USDateExplanation
            },
            {
                Constants.USPhone,
                UiPath_System_Activities_Design.USPhoneExplanation
            },
        };

        /// <summary>
        /// The doubled backslashes in the source give single-backslash patterns such as \d, \w and
        /// \s. The Advanced example (\d){2,3} matches two or three digits. The four template IDs
        /// have no example, so RegexExample is empty for them.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> RegexExampleMapper = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                "(abc)"
            },
            {
                Constants.Digit,
                "\\d"
            },
            {
                Constants.OneOf,
                "[abc]"
            },
            {
                Constants.NotOneOf,
                "[^abc]"
            },
            {
                Constants.Anything,
                "."
            },
            {
                Constants.AnyWordCharacter,
                "\\w"
            },
            {
                Constants.Whitespace,
                "\\s"
            },
            {
                Constants.StartsWith,
                "^abc"
            },
            {
                Constants.EndsWith,
                "abc$"
            },
            {
                Constants.AdvancedSep,
                string.Empty
            },
            {
                Constants.Advanced,
                "(\\d){2,3}"
            },
            {
                Constants.TemplatesSep,
                string.Empty
            },
            {
                Constants.Email,
                string.Empty
            },
            {
                Constants.Url,
                string.Empty
            },
            {
                Constants.USDate,
                string.Empty
            },
            {
                Constants.USPhone,
                string.Empty
            },
        };

        /// <summary>
        /// Holds the text placed before the sample match. For every ID with a non-empty example,
        /// the example pattern finds no match in this text: for Digit, \d has no digit to match in
        /// "abc ", and for NotOneOf, [^abc] finds nothing in "bac". Anything and StartsWith have no
        /// text on this side.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextLeftMapper = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                "bca "
            },
            {
                Constants.Digit,
                "abc "
            },
            {
                Constants.OneOf,
                "d3! "
            },
            {
                Constants.NotOneOf,
                "bac"
            },
            {
                Constants.Anything,
                string.Empty
            },
            {
                Constants.AnyWordCharacter,
                "%^ "
            },
            {
                Constants.Whitespace,
                "%^ca4"
            },
            {
                Constants.StartsWith,
                string.Empty
            },
            {
                Constants.EndsWith,
                "%^ca4"
            },
            {
                Constants.AdvancedSep,
                string.Empty
            },
            {
                Constants.Advanced,
                "abc "
            },
            {
                Constants.TemplatesSep,
                string.Empty
            },
            {
                Constants.Email,
                "afj "
            },
            {
                Constants.Url,
                "4kn "
            },
            {
                Constants.USDate,
                "in "
            },
            {
                Constants.USPhone,
                "is "
            },
        };

        /// <summary>
        /// Holds the middle sample, which the example pattern matches: (\d){2,3} matches "42" for
        /// Advanced, and [abc] matches every character of "cbbac" for OneOf. Template IDs have no
        /// example, so their samples are instances of the kind of text they name, such as "January
        /// 26 1995" for USDate.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextMapper = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                "abc"
            },
            {
                Constants.Digit,
                "1234"
            },
            {
                Constants.OneOf,
                "cbbac"
            },
            {
                Constants.NotOneOf,
                "%2F3  "
            },
            {
                Constants.Anything,
                "sjakl^&_4cs4"
            },
            {
                Constants.AnyWordCharacter,
                "sjakl_4cs4"
            },
            {
                Constants.Whitespace,
                "  "
            },
            {
                Constants.StartsWith,
                "abc"
            },
            {
                Constants.EndsWith,
                "abc"
            },
            {
                Constants.AdvancedSep,
                string.Empty
            },
            {
                Constants.Advanced,
                "42"
            },
            {
                Constants.TemplatesSep,
                string.Empty
            },
            {
                Constants.Email,
                "name.surname@smth.com"
            },
            {
                Constants.Url,
                "http://www.foobar.cs.com"
            },
            {
                Constants.USDate,
                "January 26 1995"
            },
            {
                Constants.USPhone,
                "1-(123)-123-1234"
            },
        };

        /// <summary>
        /// Holds the text placed after the sample match. Concatenated with the left and middle
        /// strings, the USDate entries read "in January 26 1995 was the". StartsWith has text only
        /// on this side and EndsWith only on the left, matching where ^ and $ anchor in their
        /// examples.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TestTextRightMapper = new Dictionary<string, string>
        {
            {
                Constants.Literal,
                " 123"
            },
            {
                Constants.Digit,
                " #_!"
            },
            {
                Constants.OneOf,
                " %2F3"
            },
            {
                Constants.NotOneOf,
                "caab"
            },
            {
                Constants.Anything,
                string.Empty
            },
            {
                Constants.AnyWordCharacter,
                " &"
            },
            {
                Constants.Whitespace,
                "c123sa"
            },
            {
                Constants.StartsWith,
                "%^ca4"
            },
            {
                Constants.EndsWith,
                string.Empty
            },
            {
                Constants.AdvancedSep,
                string.Empty
            },
            {
                Constants.Advanced,
                " &d4"
            },
            {
                Constants.TemplatesSep,
                string.Empty
            },
            {
                Constants.Email,
                "k_dw"
            },
            {
                Constants.Url,
                "8csq7_"
            },
            {
                Constants.USDate,
                " was the"
            },
            {
                Constants.USPhone,
                " and ..."
            },
        };

        #region Member Fields
        /// <summary>
        /// These are the backing fields for the bound properties. The constructor fills them
        /// directly, so construction raises no PropertyChanged.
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
        #endregion

        #region Bound Properties
        /// <summary>
        /// Changing the ID later does not refresh the name, explanation, example or samples, which
        /// were copied from the tables only at construction.
        /// </summary>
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

        /// <summary>
        /// Taken from OperationIDToName, so it is the dashed text for a separator.
        /// </summary>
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
        /// This is the only value taken from the constructor's text argument rather than from a
        /// table.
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

        /// <summary>
        /// Holds the example as plain regex text; it is empty for separators and templates.
        /// </summary>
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

        /// <summary>
        /// TestText, TestTextLeft and TestTextRight are per-instance copies. Editing them leaves
        /// the static read-only tables unchanged.
        /// </summary>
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

        /// <summary>
        /// Starts false for every instance, and nothing in this class sets it true.
        /// </summary>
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

        #endregion

        /// <summary>
        /// Looks the ID up in all six tables with the indexer. An ID missing from any table throws
        /// KeyNotFoundException, and a null ID throws ArgumentNullException. For Constants.Digit,
        /// the instance gets example \d and samples "abc ", "1234" and " #_!".
        /// </summary>
        public RegExPartInfo(string id, string text)
        {
            _id = id;
            _text = text;

            // These strings were read from the resources when the static tables were built on
            // first use of the class, so a later change of UI culture does not change them.
            _name = OperationIDToName[id];
            _explanation = ExplanationMapper[id];

            _regexExample = RegexExampleMapper[id];
            _testText = TestTextMapper[id];
            _testTextLeft = TestTextLeftMapper[id];
            _testTextRight = TestTextRightMapper[id];

            _isSelectable = false;
        }
    }
}
