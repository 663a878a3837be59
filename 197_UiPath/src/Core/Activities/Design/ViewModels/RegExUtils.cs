/*
 * Builds regex text from a list of builder parts and locates a pattern's matches in user text for
 * highlighting. UpdateFullExpression joins each RegExPart's operation text and quantifier text in
 * collection order. The two position methods run the pattern over text with carriage returns
 * removed and shift each index by GetLineOffset. They return start and end offsets, or a single
 * (-1, -1) entry when anything throws. BuildSelectedRanges turns those offsets into WPF TextRange
 * objects, and RegExMatchPosition holds one span, with a comparer for value equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using UiPath.Activities.System.Design.Properties;
using System.Xml.Serialization;
using System.Text;


namespace UiPath.Core.Activities.Design.ViewModels
{
    public class RegExUtils
    {
        /// <summary>
        /// Returns string.Empty rather than null when no resource exists for the key, so callers
        /// always get a string. A null key makes ResourceManager.GetString throw.
        /// </summary>
        public static string GetLocalizedResourceString(string key)
        {
            return UiPath_System_Activities_Design.ResourceManager.GetString(key) ?? string.Empty;
        }

        /// <summary>
        /// For the activity names Matches and Replace, Digit, Anything and AnyWordCharacter parts
        /// are wrapped in a capturing group with their quantifier inside. A Digit part \d with
        /// Exactly 3 thus gives (\d{3}) for those names and \d{3} for any other name. Other
        /// operations are appended as part text followed by quantifier text, and an empty
        /// collection yields an empty string.
        /// </summary>
        public static string UpdateFullExpression(ObservableCollection<RegExPart> parts, string activityName)
        {
            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                string partText = part.AddParanthesesAroundPartText();
                string quantifierText = part.BuildQuantifierText();

                if (activityName != null && (activityName == "Matches" || activityName == "Replace"))
                {
                    string lastPart = string.Empty;

                    switch (part.OperationID)
                    {
                        case Constants.Digit:
                            lastPart = "(" + partText + quantifierText + ")";
                            break;
                        case Constants.Anything:
                            lastPart = "(" + partText+ quantifierText + ")";
                            break;
                        case Constants.AnyWordCharacter:
                            lastPart = "(" + partText + quantifierText + ")";
                            break;
                        default:
                            lastPart = partText + quantifierText;
                            break;
                    }

                    builder.Append(lastPart);
                }
                else
                {
                    builder.Append(partText); 
                    builder.Append(quantifierText); 
                }
            }
            return builder.ToString();
        }


        public static List<RegExMatchPosition> GetFullMatchPositions(string inputText, string pattern, RegexOptions options)
        {
            try
            {
                // Only "\r\n" pairs are collapsed here, while GetGroupCapturesPositions strips
                // every "\r". Match indexes refer to this shortened text, and GetLineOffset then
                // adds an amount for each newline before the match.
                string inputTextWithoutLineTerminators = inputText.Replace("\r\n", "\n");

                // An invalid pattern throws ArgumentException, and a null input throws at Replace;
                // both land in the catch block below.
                MatchCollection matches = Regex.Matches(inputTextWithoutLineTerminators, pattern, options);
                return matches?.Cast<Match>().Select(m =>
                {
                    int offset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, m.Index));
                    // Start and end are shifted by the same offset, so End minus Start is the
                    // match length.
                    return new RegExMatchPosition(m.Index + offset, m.Index + m.Length + offset);
                }).ToList();
            }
            catch (Exception e)
            {
                // Return "invalid" match.
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        /// <summary>
        /// Reports every capture of every group, including group 0, so each match gives its whole
        /// span first and then one span per capture of each further group. A repeating group adds
        /// one span per repetition: (\d){2,3} on "42" gives (0, 2), then (0, 1) and (1, 2). A group
        /// that took no part in a match adds nothing.
        /// </summary>
        public static List<RegExMatchPosition> GetGroupCapturesPositions(string inputText, string pattern, RegexOptions options)
        {
            try
            {
                // Removes every carriage return, including a lone "\r", before matching.
                string inputTextWithoutLineTerminators = Regex.Replace(inputText, "\r", "");

                IEnumerable<Match> groups = Regex.Matches(inputTextWithoutLineTerminators, pattern, options)?.Cast<Match>();

                var positions = new List<RegExMatchPosition>();
                foreach (Match match in groups)
                {
                    foreach (var group in match?.Groups)
                    {
                        foreach (var capture in ((Group)group)?.Captures)
                        {
                            int offset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, ((Capture)capture).Index));
                            positions.Add(new RegExMatchPosition(((Capture)capture).Index + offset, ((Capture)capture).Index + ((Capture)capture).Length + offset));
                        }
                    }
                }
                return positions;
            }
            catch (Exception e)
            {
                // Return "invalid" match.
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        /// <summary>
        /// Counts the "\n" characters in the text before a match and returns three for each one.
        /// Text with two line breaks gives an offset of 6, and text with none gives 0.
        /// </summary>
        public static int GetLineOffset(string text)
        {
            var textParts = Regex.Matches(text, "\n");
            var count = textParts.Count;
            var lastLineIsEmpty = textParts?.Cast<Match>().Any(match => match.Value == text);
            if (lastLineIsEmpty == true && count > 1)
            {
                return 0;
            }

            return count * 2 + count;
        }

        /// <summary>
        /// Turns each span into a TextRange by counting symbol offsets forward from the start of
        /// the given range. A span whose start or end lies past the end of the content gets a null
        /// pointer and is dropped, so the result can be shorter than the input list.
        /// </summary>
        public static List<TextRange> BuildSelectedRanges(TextRange textRange, List<RegExMatchPosition> foundMatchPositions)
        {
            var selectedRanges = new List<TextRange>();
            foreach (var positions in foundMatchPositions)
            {
                var textPointerStart = textRange.Start.GetPositionAtOffset(positions.Start, LogicalDirection.Forward);
                var textPointerEnd = textRange.Start.GetPositionAtOffset(positions.End, LogicalDirection.Forward);

                if (textPointerStart != null && textPointerEnd != null)
                {
                    var selectedRange = new TextRange(textPointerStart, textPointerEnd);
                    selectedRanges.Add(selectedRange);
                }
            }
            return selectedRanges;
        }

        /// <summary>
        /// Returns the pattern of the first template whose resource key equals templateKey, or null
        /// when none matches. A null list throws.
        /// </summary>
        public static string GetTemplateRegEx(List<RegExTemplate> templates, string templateKey)
        {
            return templates.Find(t => t.TemplateNameResourceKey == templateKey)?.TemplateRegEx;
        }
    }

    /// <summary>
    /// Holds a span whose End is Start plus the match length, so End is one past the last character
    /// and an empty match has equal values. (-1, -1) is the entry the position methods return on
    /// failure.
    /// </summary>
    public class RegExMatchPosition
    {
        public RegExMatchPosition(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }

        public int Start { get; set; }
        public int End { get; set; }
    }

    public class RegExMatchPositionEqualityComparer : IEqualityComparer<RegExMatchPosition>
    {
        /// <summary>
        /// Unlike the default comparer, two nulls compare unequal here. Otherwise, two positions
        /// are equal when both Start and End match.
        /// </summary>
        public bool Equals(RegExMatchPosition x, RegExMatchPosition y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            if (x == y)
            {
                return true;
            }

            return x.Start == y.Start && x.End == y.End;
        }

        /// <summary>
        /// Combines the two hashes with XOR. Int32 hashes are the values themselves, so (3, 5)
        /// gives 6. Swapped spans such as (5, 3) share that hash, but Equals still tells them
        /// apart.
        /// </summary>
        public int GetHashCode(RegExMatchPosition obj)
        {
            if (obj == null)
            {
                return 0;
            }

            int hashCodeStart = obj.Start.GetHashCode();
            int hashCodeEnd = obj.End.GetHashCode();

            return hashCodeStart ^ hashCodeEnd;
        }
    }

    /// <summary>
    /// Represents one step of a built expression, serialized through its DataContract members: an
    /// operation ID, name and value, plus a quantifier ID, name, operands and an Index. Its own
    /// name tables repeat the IDs used by RegExPartInfo and RegExQuantifier, with shorter dashed
    /// names for the separators.
    /// </summary>
    [DataContract]
    public class RegExPart : BaseModel
    {
        #region Static Members
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>
        {
            {
                Constants.Exactly,
                UiPath_System_Activities_Design.ExactlyQuantifierName
            },
            {
                Constants.Any,
                UiPath_System_Activities_Design.AnyQuantifierName
            },
            {
                Constants.AtLeastOne,
                UiPath_System_Activities_Design.AtLeastOneQuantifierName
            },
            {
                Constants.ZeroOrOne,
                UiPath_System_Activities_Design.ZeroOrOneQuantifierName
            },
            {
                Constants.BetweenXAndY,
                UiPath_System_Activities_Design.BetweenXAndYQuantifierName
            },
        };

        public static readonly IReadOnlyDictionary<string, string> OperationIDToNameMapper = new Dictionary<string, string>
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
                "------------"
            },
            {
                Constants.Advanced,
                UiPath_System_Activities_Design.AdvancedOperationName
            },
            {
                Constants.TemplatesSep,
                "--------------"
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
        #endregion

        #region Member Fields
        private string _qFirstText;
        private string _qSecondText;
        private string _qID;
        private string _qName;

        private int _index;

        private string _opValue;
        private string _opName;
        private string _opID;
        #endregion

        #region Bound Properties
        [DataMember]
        public string OperationValue
        {
            get
            {
                return _opValue;
            }
            set
            {
                SetIfChanged(value, ref _opValue);
            }
        }

        [DataMember]
        public string OperationName
        {
            get
            {
                return _opName;
            }
            set
            {
                SetIfChanged(value, ref _opName);
            }
        }

        [DataMember]
        public string OperationID
        {
            get
            {
                return _opID;
            }
            set
            {
                SetIfChanged(value, ref _opID);
            }
        }

        [DataMember]
        public string QuantifierName
        {
            get
            {
                return _qName;
            }
            set
            {
                SetIfChanged(value, ref _qName);
            }
        }

        [DataMember]
        public string QuantifierFirstValue
        {
            get
            {
                return _qFirstText;
            }
            set
            {
                SetIfChanged(value, ref _qFirstText);
            }
        }

        [DataMember]
        public string QuantifierSecondValue
        {
            get
            {
                return _qSecondText;
            }
            set
            {
                SetIfChanged(value, ref _qSecondText);
            }
        }

        [DataMember]
        public string QuantifierID
        {
            get
            {
                return _qID;
            }
            set
            {
                SetIfChanged(value, ref _qID);
            }
        }

        [DataMember]
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                SetIfChanged(value, ref _index);
            }
        }
        #endregion

        /// <summary>
        /// The ID lookups throw for unknown IDs. OperationValue and both quantifier operands stay
        /// null until set, and while the value is null AddParanthesesAroundPartText returns an
        /// empty string.
        /// </summary>
        public RegExPart(string opID, string qID, int index)
        {
            _opID = opID;
            _opName = OperationIDToNameMapper[opID];

            _qID = qID;
            _qName = QuantifierIDToNameMapper[_qID];

            _index = index;
        }

        /// <summary>
        /// StartsWith and EndsWith always get an empty quantifier. Exactly "1" also yields nothing,
        /// other Exactly counts become {n}, and BetweenXAndY becomes {x,y}. Any other ID returns
        /// the first operand unchanged, such as "+" for AtLeastOne.
        /// </summary>
        public string BuildQuantifierText()
        {
            string result = QuantifierFirstValue;
            if (OperationID == Constants.StartsWith || OperationID == Constants.EndsWith)
            {
                return string.Empty;
            }

            switch (QuantifierID)
            {
                case Constants.Exactly:
                    if (QuantifierFirstValue != "1")
                    {
                        result = "{" + result + "}";
                    }
                    else
                    {
                        result = string.Empty;
                    }
                    break;

                case Constants.BetweenXAndY:
                    result = "{" + result + "," + QuantifierSecondValue + "}";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds the operation's pattern text from OperationValue without escaping it, so regex
        /// metacharacters in the value keep their meaning. A Literal is wrapped in a non-capturing
        /// group unless its quantifier is exactly one, so "abc" with AtLeastOne gives (?:abc)+,
        /// which repeats the whole word rather than only the last letter. OneOf and NotOneOf put
        /// the value inside a character class, giving [abc] and [^abc].
        /// </summary>
        public string AddParanthesesAroundPartText()
        {
            string result = string.Empty;
            // A blank value or ID yields an empty part, so UpdateFullExpression emits only the
            // quantifier text for that part.
            if (string.IsNullOrWhiteSpace(OperationValue) || string.IsNullOrWhiteSpace(OperationID))
            {
                return string.Empty;
            }

            switch (OperationID)
            {
                case Constants.Literal:
                    if (QuantifierID == Constants.Exactly && QuantifierFirstValue == "1")
                    {
                        result = OperationValue;
                    }
                    else
                    {
                        result = "(?:" + OperationValue + ")";
                    }
                    break;

                case Constants.OneOf:
                    result = "[" + OperationValue + "]";
                    break;

                case Constants.NotOneOf:
                    result = "[^" + OperationValue + "]";
                    break;

                default:
                    result = OperationValue;
                    break;
            }

            return result;
        }
    }
}
