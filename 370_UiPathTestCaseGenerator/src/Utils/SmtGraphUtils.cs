/*
 * Sets of CLR type names used to classify a variable's type as integer or real. The Full sets hold
 * qualified names such as System.Int32. The other sets hold lowercased short names such as int32
 * and single, not C# keywords like int or float.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestCaseGenerator.Utils
{
    internal class SmtGraphUtils
    {
        public static readonly HashSet<string> IntegerTypeFullNames = new HashSet<string> { typeof(int).FullName, typeof(long).FullName, typeof(byte).FullName, typeof(short).FullName };
        public static readonly HashSet<string> IntegerTypeNames = new HashSet<string> { typeof(int).Name.ToLowerInvariant(), typeof(long).Name.ToLowerInvariant(), typeof(byte).Name.ToLowerInvariant(), typeof(short).Name.ToLowerInvariant() };
        public static readonly HashSet<string> RealTypeFullNames = new HashSet<string> { typeof(double).FullName, typeof(float).FullName, typeof(decimal).FullName };
        public static readonly HashSet<string> RealTypeNames = new HashSet<string> { typeof(double).Name.ToLowerInvariant(), typeof(float).Name.ToLowerInvariant(), typeof(decimal).Name.ToLowerInvariant() };
    }
}
