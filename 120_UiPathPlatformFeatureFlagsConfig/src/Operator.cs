/*
 * Maps operator names to functions that test a context value against a clause operand. Fourteen
 * instances are built once in static fields, and GetOpByName finds them by name ignoring case.
 * Callers then invoke EvalMethod with the context value first and the operand second; the operand
 * may be a single value or an array. Numeric operators parse both sides as Int32 from their string
 * forms, semantic-version operators use SemanticVersion.TryParse, and the start and end operators
 * compare strings ignoring case. A null context value or operand gives false. With an array
 * operand, most operators pass if any element passes, while between needs exactly two bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Platform.FeatureFlags.ConfigMap
{
    public class Operator
    {
        public string Name { get; }
        /// <summary>
        /// Set only in the constructor. The first argument is the context value and the second is
        /// the raw clause operand.
        /// </summary>
        public Func<UiPathFFValue, object, bool> EvalMethod { get; private set; }

        /// <summary>
        /// Each name here must equal the literal its Apply method passes to the compare helpers,
        /// because those helpers switch on the literal.
        /// </summary>
        private static readonly Operator _equal = new Operator("equal", ApplyOpEqual);
        private static readonly Operator _lessThan = new Operator("lessThan", ApplyOpLessThan);
        private static readonly Operator _lessThanOrEqual = new Operator("lessThanOrEqual", ApplyOpLessThanOrEqual);
        private static readonly Operator _greaterThan = new Operator("greaterThan", ApplyOpGreaterThan);
        private static readonly Operator _greaterThanOrEqual = new Operator("greaterThanOrEqual", ApplyOpGreaterThanOrEqual);
        private static readonly Operator _between = new Operator("between", ApplyOpBetween);
        private static readonly Operator _in = new Operator("in", ApplyOpIn);
        private static readonly Operator _startsWith = new Operator("startsWith", ApplyOpStartsWith);
        private static readonly Operator _endsWith = new Operator("endsWith", ApplyOpEndsWith);
        
        private static readonly Operator _semVerEqual = new Operator("semVerEqual", ApplyOpSemVerEqual);
        private static readonly Operator _semVerLessThan = new Operator("semVerLessThan", ApplyOpSemVerLessThan);
        private static readonly Operator _semVerLessThanOrEqual = new Operator("semVerLessThanOrEqual", ApplyOpSemVerLessThanOrEqual);
        private static readonly Operator _semVerGreaterThan = new Operator("semVerGreaterThan", ApplyOpSemVerGreaterThan);
        private static readonly Operator _semVerGreaterThanOrEqual = new Operator("semVerGreaterThanOrEqual", ApplyOpSemVerGreaterThanOrEqual);
        
        /// <summary>
        /// Declared after the instances because static initializers run in textual order; placed
        /// earlier, it would hold nulls. An operator left out of this list cannot be found by
        /// GetOpByName.
        /// </summary>
        private static readonly IEnumerable<Operator> _allOperators = new[]
        {
            _equal, _lessThan, _lessThanOrEqual, _greaterThan, _greaterThanOrEqual, _between, _in, _startsWith, _endsWith,
            _semVerEqual, _semVerLessThan, _semVerLessThanOrEqual, _semVerGreaterThan, _semVerGreaterThanOrEqual
        };

        public static Operator? GetOpByName(string opName)
        {
            // Linear search ignoring case: "LESSTHAN" finds lessThan, and an unknown name gives
            // null.
            return _allOperators.FirstOrDefault(op => op.Name.Equals(opName, StringComparison.InvariantCultureIgnoreCase));
        }

        private static bool ApplyOpStartsWith(UiPathFFValue execContextValue, object ffValue)
        {
            if (execContextValue == null || ffValue == null)
            {
                return false;
            }

            // Clause values come as an array; any element may match.
            if (ffValue.GetType().IsArray)
            {
                // Each element goes through a recursive call, so nested arrays are searched too.
                return ((System.Collections.IEnumerable)ffValue).Cast<object>().Any(value => ApplyOpStartsWith(execContextValue, value));
            }

            // Both sides go through their string forms. If the context value reads "beta-2", the
            // operand "BETA" matches because case is ignored.
            return Convert.ToString(execContextValue)!.StartsWith(Convert.ToString(ffValue)!, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool ApplyOpEndsWith(UiPathFFValue execContextValue, object? b)
        {
            if (execContextValue == null || b == null)
            {
                return false;
            }

            // Clause values come as an array; any element may match.
            if (b.GetType().IsArray)
            {
                return ((System.Collections.IEnumerable)b).Cast<object>().Any(value => ApplyOpEndsWith(execContextValue, value));
            }

            // Same as StartsWith, but tests the end: a context string "app.test" matches the
            // operand ".TEST".
            return Convert.ToString(execContextValue)!.EndsWith(Convert.ToString(b)!, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool ApplyOpIn(UiPathFFValue execContextValue, object? ffValue)
        {
            if (execContextValue == null || ffValue == null)
            {
                return false;
            }

            // A single non-array operand never matches. Only array elements are tried, each
            // compared with the context value's own Equals against the raw element.
            if (ffValue.GetType().IsArray)
            {
                foreach (var ff in (System.Collections.IEnumerable)ffValue)
                {
                    if (execContextValue!.Equals(ff))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool ApplyOpGreaterThan(UiPathFFValue execContextValue, object? ffValue)
        {
            // This literal must match an arm in EvaluateTwoIntegers. An unmatched name falls
            // through to false.
            return CompareTwoIntegers(execContextValue, ffValue, "greaterThan");
        }
        
        private static bool ApplyOpGreaterThanOrEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoIntegers(execContextValue, ffValue, "greaterThanOrEqual");
        }
        
        private static bool ApplyOpLessThan(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoIntegers(execContextValue, ffValue, "lessThan");
        }
        
        private static bool ApplyOpLessThanOrEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoIntegers(execContextValue, ffValue, "lessThanOrEqual");
        }
        
        private static bool ApplyOpEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            // equal also parses both sides as integers, so the strings "007" and "7" match, while
            // non-numeric strings never do.
            return CompareTwoIntegers(execContextValue, ffValue, "equal");
        }

        private static bool ApplyOpBetween(UiPathFFValue execContextValue, object? ffValue)
        {
            // The operand must be an array of exactly two elements, low bound first, then high
            // bound.
            if (execContextValue == null || ffValue == null || !ffValue.GetType().IsArray)
            {
                return false;
            }

            var varValue = ((System.Collections.IEnumerable)ffValue).Cast<object>();
            if (varValue.Count() != 2)
            {
                return false;
            }

            // All three values parse as Int32 from their string forms, and any failure gives
            // false.
            var convertedInValue = ConvertToInt(execContextValue);
            var convertedClauseLowVal = ConvertToInt(varValue.ElementAt(0));
            var convertedClauseHighVal = ConvertToInt(varValue.ElementAt(1));
            
            if (!convertedInValue.HasValue || !convertedClauseLowVal.HasValue || !convertedClauseHighVal.HasValue)
            {
                return false;
            }

            UiPathFFValue clauseLowVal = UiPathFFValue.Of(convertedClauseLowVal.Value);
            UiPathFFValue clauseHighVal = UiPathFFValue.Of(convertedClauseHighVal.Value);
            UiPathFFValue contextValue = UiPathFFValue.Of(convertedInValue.Value);
            if (clauseLowVal.IntValue == null || clauseHighVal.IntValue == null)
            {
                return false;
            }
            // Both bounds are exclusive: with [1, 5], 1 and 5 fail while 2 to 4 pass. Reversed
            // bounds such as [5, 1] match nothing.
            return (clauseLowVal.IntValue < contextValue.IntValue) && (contextValue.IntValue < clauseHighVal.IntValue);
        }

        private static bool ApplyOpSemVerEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            // This literal must match an arm in EvaluateTwoSemVers, or the result is false.
            return CompareTwoSemVers(execContextValue, ffValue, "semVerEqual");
        }

        private static bool ApplyOpSemVerLessThan(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoSemVers(execContextValue, ffValue, "semVerLessThan");
        }

        private static bool ApplyOpSemVerLessThanOrEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoSemVers(execContextValue, ffValue, "semVerLessThanOrEqual");
        }
        
        private static bool ApplyOpSemVerGreaterThan(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoSemVers(execContextValue, ffValue, "semVerGreaterThan");
        }
        
        private static bool ApplyOpSemVerGreaterThanOrEqual(UiPathFFValue execContextValue, object? ffValue)
        {
            return CompareTwoSemVers(execContextValue, ffValue, "semVerGreaterThanOrEqual");
        }

        /// <summary>
        /// Compares the two given values with the given operator, supports up-casting to ints.
        /// </summary>
        /// <remarks>
        /// Ffvvalue of int will match with: n, arrayof[n], arrayof[x, ..., n, ... y]
        /// where x, y are optional.
        /// </remarks>
        /// <returns> true if ffvalue matches execContextValue given the operator</returns>
        private static bool CompareTwoIntegers(UiPathFFValue execContextValue, object? ffValue, string operatorName)
        {
            if (execContextValue == null || ffValue == null)
            {
                return false;
            }

            // The context value must parse as an integer; otherwise no clause value can match.
            var convertedInValue = ConvertToInt(execContextValue);
            
            if (!convertedInValue.HasValue)
            {
                return false;
            }

            UiPathFFValue contextValue = UiPathFFValue.Of(convertedInValue.Value);
            
            if (!contextValue.IntValue.HasValue)
            {
                return false;
            }

            if (!ffValue.GetType().IsArray)
            {
                // A single operand is wrapped in a one-element array, so the loop below handles
                // both shapes.
                ffValue = new[] { ffValue };
            }

            // The first element that parses and satisfies the operator returns true, and
            // unparsable elements are skipped. Example: context 7 with greaterThan and ["x", 10,
            // 5] skips "x", fails 10, passes 5, and returns true.
            foreach (var clauseValue in (System.Collections.IEnumerable)ffValue)
            {
                var convertedClauseValue = ConvertToInt(clauseValue);
                if (convertedClauseValue.HasValue)
                {
                    UiPathFFValue ff = UiPathFFValue.Of(convertedClauseValue.Value);
                    if (ff.IntValue.HasValue)
                    {
                        var evaluation = EvaluateTwoIntegers(contextValue, ff, operatorName);
                        if (evaluation)
                        {
                            return evaluation;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Evaluates the two given UiPathFFValue with the given operator
        /// </summary>
        /// <remarks>
        /// Ffvvalue of int will match with: n, arrayof[n], arrayof[x, ..., n, ... y]
        /// where x, y are optional.
        /// </remarks>
        /// <returns> true if ffvalue matches execContextValue given the operator type</returns>
        private static bool EvaluateTwoIntegers(UiPathFFValue contextValue, UiPathFFValue ff, string operatorName) => operatorName switch
        {
            "greaterThan" => contextValue.IntValue > ff.IntValue,
            "greaterThanOrEqual" => contextValue.IntValue >= ff.IntValue,
            "lessThan" => contextValue.IntValue < ff.IntValue,
            "lessThanOrEqual" => contextValue.IntValue <= ff.IntValue,
            "equal" => contextValue.IntValue == ff.IntValue,
            _ => false
        };

        private static int? ConvertToInt(object value)
        {
            // Parses the string form, so an int or a numeric string both work. "1.5" and
            // "3000000000" fail and give null.
            if (!Int32.TryParse(Convert.ToString(value), out int temp))
            {
                return null;
            }
            return temp;
        }

        /// <summary>
        /// Compares the two given values with the given operator, supports up-casting to semvers
        /// </summary>
        /// <remarks>
        /// ffvvalue of I'0.0.1' will match with: '0.0.1', arrayof['0.0.1'], arrayof['0.0.0', ... , '0.0.1', ... '0.0.2']
        /// where 'x', 'y' are optional
        /// </remarks>
        /// <returns>true if the ffValue matches the execContextValue based on the given operator type</returns>
        private static bool CompareTwoSemVers(UiPathFFValue execContextValue, object? ffValue, string operatorName)
        {
            if (execContextValue == null || ffValue == null)
            {
                return false;
            }
            // The context value must parse as a semantic version; otherwise nothing can match.
            var convertedInValue = ConvertToSemVer(execContextValue);

            if (convertedInValue == null)
            {
                return false;
            }

            if (!ffValue.GetType().IsArray)
            {
                // A single operand is wrapped like the integer case, so one loop serves both
                // shapes.
                ffValue = new[] { ffValue };
            }

            // Any matching element returns true. Context "1.2.0" with semVerLessThan and ["1.0.0",
            // "2.0.0"] fails the first element and passes the second.
            foreach (var clauseValue in (System.Collections.IEnumerable)ffValue)
            {
                var convertedClauseValue = ConvertToSemVer(clauseValue);
                if (convertedClauseValue != null)
                {
                    var evaluation = EvaluateTwoSemVers(convertedInValue, convertedClauseValue, operatorName);
                    if (evaluation)
                    {
                        return evaluation;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates the two given SemanticVersions based on the given operator
        /// </summary>
        /// <remarks>
        /// ffvvalue of I'0.0.1' will match with: '0.0.1', arrayof['0.0.1'], arrayof['0.0.0', ... , '0.0.1', ... '0.0.2']
        /// where 'x', 'y' are optional
        /// </remarks>
        /// <returns> true if the ffValue matches the execContextValue, given the operator type</returns>
        private static bool EvaluateTwoSemVers(Models.SemanticVersion contextValue, Models.SemanticVersion clauseValue, string operatorName) => operatorName switch
        {
            "semVerEqual" => contextValue.CompareTo(clauseValue) == 0,
            "semVerLessThan" => contextValue.CompareTo(clauseValue) < 0,
            "semVerLessThanOrEqual" => contextValue.CompareTo(clauseValue) <= 0,
            "semVerGreaterThan" => contextValue.CompareTo(clauseValue) > 0,
            "semVerGreaterThanOrEqual" => contextValue.CompareTo(clauseValue) >= 0,
            _ => false
        };

        private static Models.SemanticVersion? ConvertToSemVer(object value)
        {
            // Parses the value's ToString text. Text that is not a version gives null, and the
            // caller skips that element.
            var valueStr = value.ToString();

            if (!Models.SemanticVersion.TryParse(valueStr, out var version))
            {
                return null;
            }
            return version;
        }

        /// <summary>
        /// Private, and called only for the static fields above, so those instances are the full
        /// set of operators.
        /// </summary>
        private Operator(string name, Func<UiPathFFValue, object, bool> applyOpEq)
        {
            Name = name;
            EvalMethod = applyOpEq;
        }
    }
}
