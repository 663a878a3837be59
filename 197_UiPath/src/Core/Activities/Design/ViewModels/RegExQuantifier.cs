/*
 * Describes a quantifier choice for the regex builder. Two static tables keyed by the five
 * quantifier IDs give each quantifier's localized name and its default operand strings. The
 * constructor copies both for the given ID into bound properties. QuantifierOperands is a plain
 * holder of a first operand and an optional second operand.
 */
using System.Collections.Generic;
using UiPath.Activities.System.Design.Properties;

namespace UiPath.Core.Activities.Design.ViewModels
{
    public class RegExQuantifier : BaseModel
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

        /// <summary>
        /// Default operands are raw strings: Exactly starts at "1", the three symbol quantifiers
        /// hold their symbol, and BetweenXAndY starts at 1 and 2. Traced through
        /// RegExPart.BuildQuantifierText, these become an empty string, "*", "+", "?" and "{1,2}"
        /// respectively.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, QuantifierOperands> QuantifierOperandsMapper = new Dictionary<string, QuantifierOperands>
        {
            {
                Constants.Exactly,
                new QuantifierOperands("1", null)
            },
            {
                Constants.Any,
                new QuantifierOperands("*", null)
            },
            {
                Constants.AtLeastOne,
                new QuantifierOperands("+", null)
            },
            {
                Constants.ZeroOrOne,
                new QuantifierOperands("?", null)
            },
            {
                Constants.BetweenXAndY,
                new QuantifierOperands("1", "2")
            }
        };
        #endregion

        private string _qName;
        private string _qFirstText;
        private string _qSecondText;
        private string _qID;

        #region Bound Properties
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
        #endregion

        /// <summary>
        /// An unknown or null ID throws from the dictionary indexer. The operand strings are copied
        /// out of the shared QuantifierOperands objects, so editing QuantifierFirstValue here
        /// leaves the defaults as they are. One-operand quantifiers get a null second value.
        /// </summary>
        public RegExQuantifier(string id)
        {
            _qID = id;
            _qName = QuantifierIDToNameMapper[id];
            _qFirstText = QuantifierOperandsMapper[_qID].FirstOperand;
            _qSecondText = QuantifierOperandsMapper[_qID].SecondOperand;
        }
    }

    /// <summary>
    /// The properties are settable, and each QuantifierOperandsMapper entry is a single shared
    /// instance. Setting one of its properties therefore changes the default for every later
    /// RegExQuantifier built with that ID.
    /// </summary>
    public class QuantifierOperands
    {
        public QuantifierOperands(string first, string second)
        {
            FirstOperand = first;
            SecondOperand = second;
        }

        public string FirstOperand { get; set; }
        public string SecondOperand { get; set; }
    }
}
