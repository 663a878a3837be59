/*
 * Holds one step of the visual regex builder: an operation ID, display name and value, a
 * quantifier ID, name and up to two values, a capture flag and a position index, all marked for
 * data-contract serialization. The constructor resolves the display names from the two ID tables.
 * The two build methods turn the part into regex text, which RegExUtils.UpdateFullExpression joins
 * with operation text first and quantifier text after it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    [DataContract]
    internal class RegExPart : SerializableViewModel
    {
        /// <summary>
        /// Maps quantifier IDs to localized display names. The constructor indexes this table, so
        /// an unknown quantifier ID throws KeyNotFoundException.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>
        {
            { "EXT",        UiPath_IntelligentOCR_Activities_Design.Regex_ExactlyQuantifierName },
            { "ANY",        UiPath_IntelligentOCR_Activities_Design.Regex_AnyQuantifierName },
            { "OOM",        UiPath_IntelligentOCR_Activities_Design.Regex_AtLeastOneQuantifierName },
            { "ZOO",        UiPath_IntelligentOCR_Activities_Design.Regex_ZeroOrOneQuantifierName },
            { "BXYT",       UiPath_IntelligentOCR_Activities_Design.Regex_BetweenXAndYQuantifierName },
        };

        /// <summary>
        /// Does the same lookup for operations. ASEP and TSEP map to dash strings instead of
        /// resource text.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToNameMapper = new Dictionary<string, string>
        {
            { "LIT",        UiPath_IntelligentOCR_Activities_Design.Regex_LiteralOperationName },
            { "DIG",        UiPath_IntelligentOCR_Activities_Design.Regex_DigitOperationName },
            { "ONEOF",      UiPath_IntelligentOCR_Activities_Design.Regex_OneOfOperationName },
            { "NONEOF",     UiPath_IntelligentOCR_Activities_Design.Regex_NotOneOfOperationName },
            { "ANYTHING",   UiPath_IntelligentOCR_Activities_Design.Regex_AnythingOperationName },
            { "ANYWCHAR",   UiPath_IntelligentOCR_Activities_Design.Regex_AnyWordCharacterOperationName },
            { "WHITESP",    UiPath_IntelligentOCR_Activities_Design.Regex_WhitespaceOperationName },
            { "ST",         UiPath_IntelligentOCR_Activities_Design.Regex_StartsWithOperationName },
            { "END",        UiPath_IntelligentOCR_Activities_Design.Regex_EndsWithOperationName },
            { "ASEP",       "------------"},
            { "ADV",        UiPath_IntelligentOCR_Activities_Design.Regex_AdvancedOperationName },
            { "TSEP",       "--------------"},
            { "EMAIL",      UiPath_IntelligentOCR_Activities_Design.Regex_EmailOperationName },
            { "URL",        UiPath_IntelligentOCR_Activities_Design.Regex_UrlOperationName },
            { "USDATE",     UiPath_IntelligentOCR_Activities_Design.Regex_USDateOperationName },
            { "USPHONE",    UiPath_IntelligentOCR_Activities_Design.Regex_USPhoneOperationName },
        };

        private string _qFirstText;
        private string _qSecondText;
        private string _qID;
        private string _qName;

        private int _index;

        private string _opValue;
        private string _opName;
        private string _opID;

        private bool _capture;

        [DataMember]
        public string OperationValue
        {
            get => _opValue;
            set => SetIfChanged(value, ref _opValue);
        }

        [DataMember]
        public string OperationName
        {
            get => _opName;
            set => SetIfChanged(value, ref _opName);
        }

        [DataMember]
        public string OperationID
        {
            get => _opID;
            set => SetIfChanged(value, ref _opID);
        }

        [DataMember]
        public bool Capture
        {
            get => _capture;
            set => SetIfChanged(value, ref _capture);
        }

        [DataMember]
        public string QuantifierName
        {
            get => _qName;
            set => SetIfChanged(value, ref _qName);
        }

        [DataMember]
        public string QuantifierFirstValue
        {
            get => _qFirstText;
            set => SetIfChanged(value, ref _qFirstText);
        }

        [DataMember]
        public string QuantifierSecondValue
        {
            get => _qSecondText;
            set => SetIfChanged(value, ref _qSecondText);
        }

        [DataMember]
        public string QuantifierID
        {
            get => _qID;
            set => SetIfChanged(value, ref _qID);
        }

        [DataMember]
        public int Index
        {
            get => _index;
            set => SetIfChanged(value, ref _index);
        }

        /// <summary>
        /// Fields are set directly rather than through the property setters. The names come from
        /// the lookup tables, and the operation value and quantifier values stay null.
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
            // Starting from the first value means quantifier IDs with no case below (ANY, OOM,
            // ZOO) return it unchanged, so it must already hold the quantifier token.
            string quantifierText = QuantifierFirstValue;

            // Start and end anchors take no quantifier, whatever QuantifierID holds.
            if (OperationID == "ST" || OperationID == "END")
            {
                return string.Empty;
            }

            switch (QuantifierID)
            {
                case "EXT":
                    // Exactly once needs no quantifier. Any other count becomes braces, so "3"
                    // gives "{3}".
                    if (QuantifierFirstValue != "1")
                        quantifierText = "{" + quantifierText + "}";
                    else
                        quantifierText = string.Empty;
                    break;
                case "BXYT":
                    // Between X and Y gives braces with both values, so 2 and 5 give "{2,5}". The
                    // values are not checked.
                    quantifierText = "{" + quantifierText + "," + QuantifierSecondValue + "}";
                    break;
            }

            return quantifierText;
        }

        public string AddParanthesesAroundPartText()
        {
            string operationText = string.Empty;

            // A part with no value or no operation contributes nothing here, although
            // UpdateFullExpression can still wrap it in a capture group.
            if (string.IsNullOrWhiteSpace(OperationValue) || string.IsNullOrWhiteSpace(OperationID))
            {
                return string.Empty;
            }

            switch (OperationID)
            {
                case "LIT":
                    // Literal text is escaped, so "a.b" becomes "a\.b". When a real quantifier
                    // follows, the literal is wrapped in a non-capturing group so the quantifier
                    // repeats the whole literal: "ab" exactly 3 times gives "(?:ab){3}" rather
                    // than "ab{3}".
                    if (QuantifierID == "EXT" && QuantifierFirstValue == "1")
                    {
                        operationText = Regex.Escape(OperationValue);
                    }
                    else
                    {
                        operationText = "(?:" + Regex.Escape(OperationValue) + ")";
                    }
                    break;
                case "ONEOF":
                    // The value is not escaped, so it is read as character-class syntax; for
                    // example, "a-z" gives "[a-z]".
                    operationText = "[" + OperationValue + "]";
                    break;
                case "NONEOF":
                    // Works like ONEOF but negated: "abc" gives "[^abc]".
                    operationText = "[^" + OperationValue + "]";
                    break;
                default:
                    // All other operations, such as digit, advanced or the predefined ones, use
                    // the stored value as raw regex text.
                    operationText = OperationValue;
                    break;
            }

            return operationText;
        }
    }
}
