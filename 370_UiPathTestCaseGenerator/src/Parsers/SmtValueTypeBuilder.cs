using System;
using System.Globalization;
using Microsoft.Z3;
using UiPath.TestCaseGenerator.Interfaces;

namespace UiPath.TestCaseGenerator.Parsers
{
    /// <summary>
    /// Reads a model value back as the variable's type: integer and real numbers are converted to
    /// it, booleans and strings are taken as they are; any other value stays the solver's text.
    /// </summary>
    public class SmtValueTypeBuilder : ISmtValueTypeBuilder
    {
        public object BuildTypedValue(Expr value, Type type)
        {
            object result;
            if (value.IsIntNum)
                result = ((IntNum)value).BigInteger;
            else if (value.IsRatNum)
                result = decimal.Parse(((RatNum)value).ToDecimalString(28).TrimEnd('?'), CultureInfo.InvariantCulture);
            else if (value.IsTrue || value.IsFalse)
                return value.IsTrue;
            else if (value.IsString)
                return value.String;
            else
                return value.ToString();

            return type == null ? result.ToString() : Convert.ChangeType(result is System.Numerics.BigInteger big ? (decimal)big : result, type, CultureInfo.InvariantCulture);
        }
    }
}
