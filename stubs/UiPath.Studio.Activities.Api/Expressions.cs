// Stand-in for the activities API's expression service: expression tokens in the form handed to
// activity packages. The studio implements the service.
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Activities.Api.Expressions
{
    public interface IExpressionService
    {
        /// <summary>The identifiers, object creations and literals of an expression in the given language ("VB", "C#").</summary>
        IEnumerable<Token> GetIdentifierAndLiteralList(string expression, string expressionLanguage);
    }

    public class Token
    {
        /// <summary>The token kind's name.</summary>
        public string TokenType { get; set; }

        public Type ExpressionType { get; set; }

        public string StringRepresentation { get; set; }
    }
}
