/*
 * Declares four taxonomy enums. Criticality, LogicalOperator and ComparisonOperator start at 1, so
 * 0 matches none of their members.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    internal enum Criticality
    {
        Must = 1,
        Should = 2
    }

    internal enum FieldType
    {
        Text,
        Number,
        Date,
        Name,
        Address,
        Keyword,
        Set,
        Boolean,
        /// <summary>
        /// Set to 9, leaving 8 unused, so Internal follows as 10.
        /// </summary>
        Table = 9,
        Internal
    }

    internal enum LogicalOperator
    {
        AND = 1,
        OR = 2,
    }

    internal enum ComparisonOperator
    {
        Equals = 1,
        NotEquals = 2,
        Greater = 3,
        Less = 4,
        GreaterOrEqual = 5,
        LessOrEqual = 6
    }
}
