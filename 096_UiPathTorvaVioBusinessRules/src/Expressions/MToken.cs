/*
 * Represents one token of a business-rule expression together with its operator priority, and
 * splits input text into a queue of tokens. Parentheses get priority 50, * and / get 30, + and -
 * get 20, agg_add gets 15, comparisons get 10, and operands keep 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.BusinessRules.Expressions
{
    public interface IPrintable
    {
        string Print();
    }

    public class MToken: IPrintable
    {
        public string Value { get; private set; }
        public int Priority { get; set; }
        public bool IsLeftParanthesis => Value == "(";
        public bool IsRightParanthesis => Value == ")";
        /// <summary>
        /// Parentheses count as operators, so the leaves are only names and numbers.
        /// </summary>
        public bool IsOperator => Operators.Contains(Value) || ComparisonOperators.Contains(Value) || IsLeftParanthesis || IsRightParanthesis;

        private static readonly string[] Operators = new[] { "+", "-", "*", "/", AggregateAdd };
        private static readonly string[] ComparisonOperators = new[] { "=", "!=", ">", "<", "<=", ">=" };
        public const string AggregateAdd = "agg_add";

        public MToken(string value)
        {
            Value = value;

            if (Value == "(" || Value == ")")
            {
                Priority = 50;
            }
            if (Value == "*" || Value == "/")
            {
                Priority = 30;
            }
            if (Value == "+" || Value == "-")
            {
                Priority = 20;
            }
            if (Value == AggregateAdd)
            {
                Priority = 15;
            }
            if (ComparisonOperators.Contains(Value))
            {
                Priority = 10;
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public static Queue<MToken> Tokenize(string input)
        {
            // Splitting on a capturing group keeps the matches themselves. Runs without whitespace
            // or parentheses stay whole, so "(a + b)" gives (, a, +, b, ) while "(a+b)" gives (,
            // a+b, ).
            return new Queue<MToken>(Regex.Split(input, @"([^()\s]+|[()])").Select(a => a.Trim()).Where(a => !string.IsNullOrEmpty(a)).Select(a => new MToken(a)));
        }

        public string Print()
        {
            return Value;
        }
    }
}
