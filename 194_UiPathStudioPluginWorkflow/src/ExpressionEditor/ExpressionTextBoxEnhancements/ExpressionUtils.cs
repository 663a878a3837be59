/*
 * Extension helpers that recognise a few fixed shapes of tokenised expressions and turn them into
 * typed values for the editor previews. Each UiPathExpression overload tokenises through GetTokens
 * and hands the array to its token-array overload. That overload matches tokens by position and
 * TokenType and parses numeric literals with the TryGet helpers. Offsets need the tokens DateTime,
 * Now, an Add method and an integer. Date-times need a DateTime identifier followed by integer
 * literals. Time spans try the raw text as a literal first, then constructor and build-method
 * forms.
 */
using System;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal static class ExpressionUtils
    {
        private const int ValidMaxYearValue = 9000;

        /// <summary>
        /// Only LiteralOrExpression tokens are parsed; any other type returns false with value 0.
        /// int.TryParse uses the current culture and rejects text beyond the Int32 range.
        /// </summary>
        public static bool TryGetInt(this FlatExpressionToken token, out int value)
        {
            if (token.Type == TokenType.LiteralOrExpression)
            {
                return int.TryParse(token.StringRepresentation, out value);
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// double.TryParse uses the current culture, so the decimal separator follows the user's
        /// locale.
        /// </summary>
        public static bool TryGetDouble(this FlatExpressionToken token, out double value)
        {
            if (token.Type == TokenType.LiteralOrExpression)
            {
                return double.TryParse(token.StringRepresentation, out value);
            }

            value = 0;
            return false;
        }

        public static bool TryGetLong(this FlatExpressionToken token, out long value)
        {
            if (token.Type == TokenType.LiteralOrExpression)
            {
                return long.TryParse(token.StringRepresentation, out value);
            }

            value = 0;
            return false;
        }


        public static bool TryParseOffset(this UiPathExpression expression, out OffSetOption offset)
        {
            // turn into tokens
            return TryParseOffset(expression.GetTokens().ToArray(), out offset);
        }

        /// <summary>
        /// The tokens must number exactly four and come in the order DateTime, Now, an Add method
        /// and an integer. For example, DateTime, Now, AddDays and 3 give Amount 3 with Days. Any
        /// other length, or any token that fails its check, returns false with a default
        /// OffSetOption.
        /// </summary>
        public static bool TryParseOffset(this FlatExpressionToken[] tokens, out OffSetOption offset)
        {
            offset = new OffSetOption();
            if (tokens.Length != 4)
            {
                return false;
            }

            OffSetTypeOption offSetType;
            int amount;
            if (IsDateTimeIdentifierReference(tokens[0])
                && IsNowIdentifierReference(tokens[1])
                && TryGetOffsetType(tokens[2], out offSetType)
                && TryGetInt(tokens[3], out amount))
            {
                offset = new OffSetOption { Amount = amount, OffsetOptionType = offSetType };
                return true;
            }
            return false;
        }

        private static bool TryGetOffsetType(FlatExpressionToken token, out OffSetTypeOption offSetType)
        {
            // offSetType is Months whenever false is returned, so callers must check the returned
            // bool rather than the out value.
            offSetType = OffSetTypeOption.Months;
            // A token of any other type fails even when its text matches, for example an
            // Identifier token reading AddDays.
            if (token.Type != TokenType.Method)
            {
                return false;
            }

            switch (token.StringRepresentation)
            {
                case "AddHours":
                    offSetType = OffSetTypeOption.Hours;
                    return true;

                case "AddDays":
                    offSetType = OffSetTypeOption.Days;
                    return true;

                case "AddMonths":
                    offSetType = OffSetTypeOption.Months;
                    return true;

                case "AddYears":
                    offSetType = OffSetTypeOption.Years;
                    return true;

                default:
                    return false;
            }
        }

        private static bool IsNowIdentifierReference(FlatExpressionToken token)
        {
            return token.Type == TokenType.Method && token.StringRepresentation == "Now";
        }

        /// <summary>
        /// Both checks compare case-sensitive text on a Method token only, so an Identifier token
        /// with the same text does not match.
        /// </summary>
        private static bool IsDateTimeIdentifierReference(FlatExpressionToken token)
        {
            return token.Type == TokenType.Method && token.StringRepresentation == "DateTime";
        }

        public static bool TryParseDateTime(this UiPathExpression expression, out DateTime value, out bool hasDate, out bool hasTime)
        {
            return TryParseDateTime(expression.GetTokens().ToArray(), out value, out hasDate, out hasTime);
        }

        public static bool TryParseDateTime(this FlatExpressionToken[] tokens, out DateTime value, out bool hasDate, out bool hasTime)
        {
            // Every failing path leaves DateTime.MaxValue with both flags false.
            value = DateTime.MaxValue;
            hasDate = hasTime = false;

            if (tokens == null)
                return false;

            // Tokens after the day are read as a time only when there are exactly seven, so five
            // or six tokens give a date-only result.
            if (
                (tokens.Length >= 4)
                && (tokens[0].Type == TokenType.Identifier)
                && (tokens[0].StringRepresentation == "DateTime")
                && TryGetInt(tokens[1], out int yearInt)
                && TryGetInt(tokens[2], out int monthInt)
                && TryGetInt(tokens[3], out int dayInt)
            )
            {
                // A year of 9999 (DateTime.MaxValue.Year) means no date. For example, DateTime,
                // 9999, 12, 31, 14, 30, 0 give hasDate false and hasTime true, with the value
                // 9000-01-01 14:30:00.
                hasDate = yearInt != DateTime.MaxValue.Year;
                hasTime = false;

                // These are only read when hasTime is true, and that needs all three to parse.
                int hoursInt = int.MaxValue;
                int minutesInt = int.MaxValue;
                int secondsInt = int.MaxValue;
                if (tokens.Length == 7)
                {
                    hasTime =
                        TryGetInt(tokens[4], out hoursInt)
                        && TryGetInt(tokens[5], out minutesInt)
                        && TryGetInt(tokens[6], out secondsInt);
                }

                // With neither part present, false is returned and the value stays
                // DateTime.MaxValue.
                if (hasDate || hasTime)
                {
                    try
                    {
                        if (hasDate && hasTime)
                        {
                            value = new DateTime(yearInt, monthInt, dayInt, hoursInt, minutesInt, secondsInt);
                        }
                        else
                        {
                            if (hasDate)
                            {
                                value = new DateTime(yearInt, monthInt, dayInt, 0, 0, 0);
                            }
                            else
                            {
                                // Time-only values go on 1 January of year ValidMaxYearValue.
                                // Callers use hasDate, not the year, to tell that no date was
                                // given.
                                value = new DateTime(ValidMaxYearValue, 1, 1, hoursInt, minutesInt, secondsInt);
                            }

                        }
                        return true;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        value = DateTime.MaxValue;
                        hasDate = hasTime = false;
                        return false;
                    }
                }
            }

            return false;
        }

        public static bool TryParseTimeSpan(this UiPathExpression expression, out TimeSpan value)
        {
            // first check to see if it's a simple timespan value expression
            if (TimeSpanExpressionUtils.TryParseLiteral(expression.RawExpression, out value))
            {
                return true;
            }

            // The raw text failed as a literal, so the tokens are tried next. With no tokens,
            // neither parser is called.
            var tokens = expression.GetTokens().ToArray();
            if (tokens.Length == 0)
            {
                return false;
            }

            // The || returns on the first form that parses, so constructor forms take priority
            // over build methods.
            return (TimeSpanExpressionUtils.TryParseConstructors(tokens, out value)
                || TimeSpanExpressionUtils.TryParseBuildMethods(tokens, out value));
        }
    }
}
