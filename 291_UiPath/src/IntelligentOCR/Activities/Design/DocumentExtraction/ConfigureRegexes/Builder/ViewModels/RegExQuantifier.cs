/*
 * Represents one quantifier in the regex builder, identified by a short id. Its display name and
 * default operand texts are looked up from that id. Construction reads both static tables;
 * afterwards each property is an independent value that raises PropertyChanged through
 * SetIfChanged when it changes. QuantifierOperands is the plain pair of operand strings used for
 * those defaults.
 */
using System.Collections.Generic;

using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.IntelligentOCR.Activities.Design.Properties;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    internal class RegExQuantifier : SerializableViewModel
    {
        #region Statics
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>()
        {
            {"EXT", UiPath_IntelligentOCR_Activities_Design.Regex_ExactlyQuantifierName},
            {"ANY", UiPath_IntelligentOCR_Activities_Design.Regex_AnyQuantifierName},
            {"OOM", UiPath_IntelligentOCR_Activities_Design.Regex_AtLeastOneQuantifierName},
            {"ZOO", UiPath_IntelligentOCR_Activities_Design.Regex_ZeroOrOneQuantifierName},
            {"BXYT", UiPath_IntelligentOCR_Activities_Design.Regex_BetweenXAndYQuantifierName},
        };

        /// <summary>
        /// "*", "+" and "?" are the standard regex quantifier symbols. Only BXYT has a second
        /// operand; every other id leaves it null, so QuantifierSecondValue starts out null for
        /// them.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, QuantifierOperands> QuantifierOperandsMapper = new Dictionary<string, QuantifierOperands>()
        {
            {"EXT", new QuantifierOperands("1", null)},
            {"ANY", new QuantifierOperands("*", null)},
            {"OOM", new QuantifierOperands("+", null)},
            {"ZOO", new QuantifierOperands("?", null)},
            {"BXYT", new QuantifierOperands("1", "2")},
        };

        #endregion

        public RegExQuantifier(string id)
        {
            // Fields are set directly rather than through the properties, so no PropertyChanged
            // fires while the object is being built.
            _qID = id;
            // An id missing from either table throws KeyNotFoundException, so only the five ids
            // listed above can construct a quantifier.
            _qName = QuantifierIDToNameMapper[id];

            _qFirstText = QuantifierOperandsMapper[_qID].FirstOperand;
            _qSecondText = QuantifierOperandsMapper[_qID].SecondOperand;
        }

        #region Properties

        private string _qName;
        private string _qFirstText;
        private string _qSecondText;
        private string _qID;

        public string QuantifierFirstValue
        {
            get
            {
                return this._qFirstText;
            }
            set
            {
                SetIfChanged(value, ref this._qFirstText);
            }
        }

        public string QuantifierSecondValue
        {
            get
            {
                return this._qSecondText;
            }
            set
            {
                SetIfChanged(value, ref this._qSecondText);
            }
        }
        
        public string QuantifierName
        {
            get
            {
                return this._qName;
            }
            set
            {
                SetIfChanged(value, ref this._qName);
            }
        }
        
        public string QuantifierID
        {
            get
            {
                return this._qID;
            }
            // Changing the id later updates only this field; the name and operands keep the values
            // looked up for the id given at construction.
            set
            {
                SetIfChanged(value, ref this._qID);
            }
        }

        #endregion
    }
    
    /// <summary>
    /// A mutable pair of operand strings, where the second may be null.
    /// </summary>
    public class QuantifierOperands
    {
        public string FirstOperand { get; set; }
        public string SecondOperand { get; set; }

        public QuantifierOperands(string first, string second)
        {
            FirstOperand = first;
            SecondOperand = second;
        }
    }
}
