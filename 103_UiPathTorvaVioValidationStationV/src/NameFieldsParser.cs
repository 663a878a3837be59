/*
 * Splits a person's name on runs of whitespace into given, middle and last name pieces.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing
{
    internal static class NameFieldsParser
    {
        private static readonly Regex s_regex = new Regex(@"\s+", RegexOptions.Compiled);
        public static ImmutableArray<DerivedValue> Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return ImmutableArray<DerivedValue>.Empty;

            // Leading or trailing whitespace is trimmed so it does not produce an empty first or last
            // piece and change the count.
            string[] splits = s_regex.Split(value.Trim());
             
            // Two pieces give a given and a last name, and three add a middle name; for example "
            // Ana  Maria Pop" trims and splits into three pieces.
            switch (splits.Length)
            {
                case 2:
                    return ImmutableArray.Create(
                        new DerivedValue(DerivedValue.GivenName, splits[0]),
                        new DerivedValue(DerivedValue.LastName, splits[1]));
                case 3:
                    return
                        ImmutableArray.Create(
                        new DerivedValue(DerivedValue.GivenName, splits[0]),
                        new DerivedValue(DerivedValue.MiddleName, splits[1]),
                        new DerivedValue(DerivedValue.LastName, splits[2]));
            }

            // One piece, or four or more, yields nothing, so a single word or a longer compound
            // name produces no parts.
            return ImmutableArray<DerivedValue>.Empty;
        }
    }
}
