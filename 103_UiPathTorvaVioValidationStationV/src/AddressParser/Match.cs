/*
 * A generic match result: whether it succeeded, the index of its first token, how many tokens it
 * covers, and the matched value. Empty is the default value, with Success false and Index and
 * Length zero, and prints as "<empty>".
 */
using System;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal struct Match<T>
    {
        public static readonly Match<T> Empty;

        static Match()
        {
            Empty = default(Match<T>);
        }

        public readonly bool Success;
        public readonly int Length;
        public readonly int Index;

        public readonly T Value;

        public Match(bool success, int length, int index, T value)
        {
            Success = success;
            Length = length;
            Value = value;
            Index = index;
        }

        public override string ToString()
        {
            return Success ? Value.ToString() : "<empty>";
        }
    }
}
