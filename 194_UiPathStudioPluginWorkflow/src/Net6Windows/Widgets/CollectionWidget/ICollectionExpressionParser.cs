/*
 * Contract for converting a collection expression string into element tokens, and for building an
 * expression back from tokens for a given collection type.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public interface ICollectionExpressionParser
    {
        bool TryParse(string expression, out IEnumerable<string> tokens);
        string GetCollectionExpression(Type collectionType, IEnumerable<string> tokens);
    }
}
