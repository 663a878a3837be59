/*
 * One step of a built expression: an operation (ID, display name, value) and a quantifier (ID,
 * name, one or two operands), plus a position index. Properties raise change notifications through
 * BaseModel and are data-contract serialized. AddParanthesesAroundPartText and BuildQuantifierText
 * turn the part into regex text, which RegExUtils.UpdateFullExpression joins in that order, so the
 * quantifier always follows the wrapped operation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Properties = global::UiPath.Activities.System.Properties.UiPath_System_Activities;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    [DataContract]
    public class RegExPart : BaseModel
    {
        private string _qFirstText;
        private string _qSecondText;
        private string _qID;
        private string _qName;
        private int _index;
        private string _opValue;
        private string _opName;
        private string _opID;

        /// <summary>
        /// DataMember on each property means all eight values, display names included, round-trip
        /// through DataContractSerializer.
        /// </summary>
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

        /// <summary>
        /// Only the IDs and index are passed in; names come from the static maps, and an unknown ID
        /// throws KeyNotFoundException. Fields are written directly, so no change notifications are
        /// raised and both quantifier values start null.
        /// </summary>
        public RegExPart(string opID, string qID, int index)
        {
            _opID = opID;
            _opName = OperationIDToNameMapper[opID];
            _qID = qID;
            _qName = QuantifierIDToNameMapper[_qID];
            _index = index;
        }

        public string BuildQuantifierText()
        {
            var interimString = QuantifierFirstValue;

            // Start and end operations never get quantifier text, whatever QuantifierID holds.
            if (OperationID == Constants.StartsWith || OperationID == Constants.EndsWith) return string.Empty;

            // Exactly 1 gives no text and Exactly 3 gives "{3}"; BetweenXAndY with 2 and 5 gives
            // "{2,5}". Any other quantifier returns QuantifierFirstValue unchanged, which for Any,
            // AtLeastOne and ZeroOrOne defaults in RegExQuantifier to "*", "+" and "?".
            switch (QuantifierID)
            {
                case Constants.Exactly:
                    if (QuantifierFirstValue != "1")
                    {
                        interimString = "{" + interimString + "}";
                    }
                    else
                    {
                        interimString = string.Empty;
                    }

                    break;
                case Constants.BetweenXAndY:
                    interimString = "{" + interimString + "," + QuantifierSecondValue + "}";
                    break;
            }

            return interimString;
        }

        public string AddParanthesesAroundPartText()
        {
            string toReturn = string.Empty;

            // necessary check since you cannot add OperationValue null to any string builder
            if (string.IsNullOrWhiteSpace(OperationValue) || string.IsNullOrWhiteSpace(OperationID))
                return string.Empty;

            switch (OperationID)
            {
                case Constants.Literal:
                    // A multi-character literal needs a non-capturing group so a quantifier
                    // applies to all of it: value "abc" with Any becomes "(?:abc)*", while Exactly
                    // 1 leaves "abc" bare because no quantifier follows.
                    if (QuantifierID == Constants.Exactly && QuantifierFirstValue == "1")
                    {
                        toReturn = OperationValue;
                    }
                    else
                    {
                        toReturn = "(?:" + OperationValue + ")";
                    }

                    break;
                // The value is placed inside a character class as typed, so "abc" becomes "[abc]"
                // and, negated, "[^abc]".
                case Constants.OneOf:
                    toReturn = "[" + OperationValue + "]";
                    break;
                case Constants.NotOneOf:
                    toReturn = "[^" + OperationValue + "]";
                    break;
                // Every other operation ID passes its value through unchanged.
                default:
                    toReturn = OperationValue;
                    break;
            }

            return toReturn;
        }

        /// <summary>
        /// Maps quantifier IDs to localized display names; the constructor requires QuantifierID to
        /// be one of these five keys.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>()
        {
            { Constants.Exactly, Properties.ExactlyQuantifierName },
            { Constants.Any, Properties.AnyQuantifierName },
            { Constants.AtLeastOne, Properties.AtLeastOneQuantifierName },
            { Constants.ZeroOrOne, Properties.ZeroOrOneQuantifierName },
            { Constants.BetweenXAndY, Properties.BetweenXAndYQuantifierName }
        };

        /// <summary>
        /// Maps operation IDs to display names, with the two separator IDs mapped to dashes; the
        /// keys match those of RegExPartInfo.OperationIDToName.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToNameMapper = new Dictionary<string, string>()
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
            { Constants.AdvancedSep, "------------" },
            { Constants.Advanced, Properties.AdvancedOperationName },
            { Constants.TemplatesSep, "--------------" },
            { Constants.Email, Properties.EmailOperationName },
            { Constants.Url, Properties.UrlOperationName },
            { Constants.USDate, Properties.USDateOperationName },
            { Constants.USPhone, Properties.USPhoneOperationName }
        };
    }
}
