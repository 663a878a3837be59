using System;
using System.Collections.Generic;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Offers basic C# and VB.NET parsing and manipulation methods.
/// </summary>
public interface IExpressionTokenizer
{
    /// <summary>
    /// Current expression language
    /// </summary>
    ExpressionLanguage ExpressionLanguage { get; }

    /// <summary>
    /// Gets the unique identifiers and literals from expression text.
    /// </summary>
    /// <param name="expression">Expression text to look in.</param>
    /// <param name="context">A dictionary telling which variables with what type are available in context.</param>
    /// <returns>A list of flat expression tokens encountered.</returns>
    IReadOnlyCollection<FlatExpressionToken> GetIdentifierAndLiteralList(string expression, IReadOnlyDictionary<string, Type> context);

    /// <summary>
    /// Gets the collection expression from an initializer
    /// </summary>
    /// <param name="expression">Expression text to look in.</param>
    /// <returns>A list of flat expression tokens encountered.</returns>
    IReadOnlyCollection<FlatExpressionToken> GetCollectionInitializersList(string expression);

    /// <summary>
    /// Gets all unique identifiers in the expression.
    /// </summary>
    /// <param name="expression">Expression text to look in.</param>
    /// <returns>List of unique string identifiers.</returns>
    IReadOnlyCollection<string> GetUniqueIdentifiers(string expression);

    /// <summary>
    /// Gets the new expression where all occurences of the given identifier are replaced.
    /// </summary>
    /// <param name="expression">Expression text to look in.</param>
    /// <param name="oldIdentifier">Old identifier.</param>
    /// <param name="newIdentifier">New identifier.</param>
    /// <returns>Updated expression.</returns>
    string GetExpressionWithReplacedIdentifiers(string expression, string oldIdentifier, string newIdentifier);

    /// <summary>
    /// Gets the method names and arguments within the expression.
    /// </summary>
    /// <param name="expression">Expression text to look in</param>
    /// <returns>IEnumerable of the method names and arguments.</returns>
    IEnumerable<string> GetMethodNameAndArgumentsList(string expression);

    /// <summary>
    /// Sanitize a string by converting special characters in their escaped sequences. The resulting string will always be wrapped in "".
    /// For example, if the rawString is {skillName: "API integration", source: "AceIn"}, the result will be
    /// "{skillName: \"API integration\", source: \"AceIn\"}". Notice the quotes wrapping the result and the escaped quotes surrounding API integration.
    /// </summary>
    /// <param name="rawString">String that has to be sanitized</param>
    /// <returns>Escaped string</returns>
    public string EscapeStringLiteral(object rawString);

    /// <summary>
    /// Unescape a literal with escaped sequences
    /// For example, if the input is "\"API integration\"", the result will be "API integration". However, if the input was 'API integration' then
    /// the result will be API integration because the REPLACE will not be invoked.
    /// </summary>
    /// <param name="literal">The literal that will be unescaped</param>
    /// <returns></returns>
    public string UnescapeStringLiteral(string literal);

    /// <summary>
    /// Generate an object creation expression from an object name and a collection of arguments.
    /// For example, if the objectName is XmlPath and the arguments are: [ { "xmlString", "MyXml" },
    /// { "fromString", true } ], the result will be: "new XmlPath( "MyXml" , true )"
    /// </summary>
    /// <param name="objectName">Name of the object to be created</param>
    /// <param name="arguments">Collection of arguments</param>
    /// <returns></returns>
    string GetAsObjectCreationExpression(string objectName, IEnumerable<KeyValuePair<string, object>> arguments);

    /// <summary>
    /// Checks if the expression is a string literal.
    /// </summary>
    /// <param name="expression">The expression to check</param>
    /// <param name="literal">The string literal from the expression</param>
    /// <returns></returns>
    public bool TryGetStringLiteral(string expression, out string literal);
}
