/*
 * Gives each rule kind a fixed number: Regex and the related checks share 30 to 37, while 10, 20,
 * 50 and 60 stand apart, so reordering members keeps their values.
 */
using System.Net.Http.Headers;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    /// <summary>
    /// Rule predicate for syntactic checks
    /// </summary>
    internal enum RuleType
    {
        Mandatory = 10,

        PossibleValues = 20,

        Regex = 30,
            
        StartsWith = 31,
            
        EndsWith = 32,
            
        FixedLength = 33,
            
        IsNumeric = 34,
            
        IsDate = 35,
            
        IsEmail = 36,
            
        Contains = 37,

        Expression = 50,
            
        TableExpression = 60
    }
}
