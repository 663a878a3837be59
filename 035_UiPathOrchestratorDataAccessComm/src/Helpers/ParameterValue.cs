using System;
using System.Collections;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// A parameter's value as a dictionary key: equal when the values are equal (byte arrays by
    /// their content), so one parameter can stand for every cell that holds the same value.
    /// </summary>
    public readonly struct ParameterValue : IEquatable<ParameterValue>
    {
        public ParameterValue(object value)
        {
            Value = value ?? DBNull.Value;
        }

        public object Value { get; }

        public bool Equals(ParameterValue other)
        {
            if (Value is byte[] bytes && other.Value is byte[] otherBytes)
            {
                return StructuralComparisons.StructuralEqualityComparer.Equals(bytes, otherBytes);
            }

            return Equals(Value, other.Value);
        }

        public override bool Equals(object obj) => obj is ParameterValue other && Equals(other);

        public override int GetHashCode() => Value is byte[] bytes
            ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(bytes)
            : Value.GetHashCode();
    }
}
