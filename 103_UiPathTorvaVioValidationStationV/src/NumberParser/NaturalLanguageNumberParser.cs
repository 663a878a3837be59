/*
 * Turns a single number word into a double: a few scale and fraction words are looked up in a
 * fixed table for any language, and other words go to the Numsense numeral parser for the
 * document's three-letter language code. Failures, including exceptions from that parser, come
 * back as false with 0.
 */
using System;
using System.Collections.Generic;
using Numeral = Ploeh.Numsense.ObjectOriented.Numeral;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser
{
    internal static class NaturalLanguageNumberParser
    {
        /// <summary>
        /// Keys match case-sensitively, so "Billion" misses here; these values are returned even
        /// when the language is not one of the supported codes.
        /// </summary>
        private static readonly Dictionary<string, double> s_numberTable = new Dictionary<string, double>
        {
            {"billion", 1e+009},
            {"trillion", 1e+012},
            {"quadrillion", 1e+015},
            {"quintillion", 1e+018},
            {"half", .5},
            {"quarter", .25}
        };

        internal static bool TryParse(string word, string language, out double number)
        {
            // On a miss TryGetValue leaves number at 0, which is the value reported with a false
            // return.
            if (s_numberTable.TryGetValue(word, out number))
            {
                return true;
            }

            // Exceptions thrown by the numeral parser are swallowed and treated as no match.
            try
            {
                int intValue;
                if (TryParseByLanguage(word, language, out intValue))
                {
                    // Converting an int to a double is exact, so integer results keep their value.
                    number = Convert.ToDouble(intValue);
                    return true;
                }
            }
            catch
            {
                // ignore
            }

            return false;
        }

        private static bool TryParseByLanguage(string word, string language, out int result)
        {
            // Codes match exactly and only in lower case; any other language, including null,
            // returns false without parsing.
            switch (language)
            {
                case "bul":
                    return Numeral.Bulgarian.TryParse(word, out result);
                case "dan":
                    return Numeral.Danish.TryParse(word, out result);
                case "nld":
                    return Numeral.Dutch.TryParse(word, out result);
                case "eng":
                    return Numeral.English.TryParse(word, out result);
                case "deu":
                    return Numeral.German.TryParse(word, out result);
                case "pol":
                    return Numeral.Polish.TryParse(word, out result);
                case "por":
                    return Numeral.Portuguese.TryParse(word, out result);
                case "ron":
                    return Numeral.Romanian.TryParse(word, out result);
                case "rus":
                    return Numeral.Russian.TryParse(word, out result);
                case "spa":
                    return Numeral.Spanish.TryParse(word, out result);
                case "swe":
                    return Numeral.Swedish.TryParse(word, out result);
                default:
                    result = 0;
                    return false;
            }
        }
    }
}
