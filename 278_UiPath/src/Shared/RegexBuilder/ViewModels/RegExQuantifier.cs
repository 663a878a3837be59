/*
 * A quantifier choice with its display name and one or two editable operands, initialised from
 * static maps keyed by quantifier ID. The first operand is either a count or the regex symbol
 * itself, and the symbol is what RegExPart.BuildQuantifierText emits for quantifiers other than
 * Exactly and BetweenXAndY.
 */
using System.Collections.Generic;
using Properties = global::UiPath.Activities.System.Properties.UiPath_System_Activities;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class RegExQuantifier : BaseModel
    {
        private string _qName;
        private string _qFirstText;
        private string _qSecondText;
        private string _qID;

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

        /// <summary>
        /// An ID outside the five map keys throws KeyNotFoundException. Only the operand strings
        /// are read from the shared map entry, so a later change to QuantifierFirstValue leaves
        /// that entry as it was.
        /// </summary>
        public RegExQuantifier(string id)
        {
            _qID = id;
            _qName = QuantifierIDToNameMapper[id];
            _qFirstText = QuantifierOperandsMapper[_qID].FirstOperand;
            _qSecondText = QuantifierOperandsMapper[_qID].SecondOperand;
        }

        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>()
        {
            { Constants.Exactly, Properties.ExactlyQuantifierName },
            { Constants.Any, Properties.AnyQuantifierName },
            { Constants.AtLeastOne, Properties.AtLeastOneQuantifierName },
            { Constants.ZeroOrOne, Properties.ZeroOrOneQuantifierName },
            { Constants.BetweenXAndY, Properties.BetweenXAndYQuantifierName }
        };

        /// <summary>
        /// Default operands: Exactly starts at 1 and BetweenXAndY at 1 to 2, which
        /// BuildQuantifierText renders as nothing and "{1,2}"; the other three hold their symbol
        /// and no second operand.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, QuantifierOperands> QuantifierOperandsMapper = new Dictionary<string, QuantifierOperands>()
        {
            { Constants.Exactly, new QuantifierOperands("1", null) },
            { Constants.Any, new QuantifierOperands("*", null) },
            { Constants.AtLeastOne, new QuantifierOperands("+", null) },
            { Constants.ZeroOrOne, new QuantifierOperands("?", null) },
            { Constants.BetweenXAndY, new QuantifierOperands("1", "2") }
        };
    }

    /// <summary>
    /// A plain pair of operand strings with no change notification; the second operand is null for
    /// single-operand quantifiers.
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
