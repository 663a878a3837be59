/*
 * Turns a property-selector lambda into a JSON Patch path by taking the name of the member the
 * lambda reads and putting a slash in front of it, so x => x.Title gives "/Title". Only the last
 * member name is used: x => x.A.B gives "/B".
 */
using System.Linq.Expressions;

namespace UiPath.TestManagementHub.Common;

/// <summary>
/// Uses reflection to generate the path for a property for a json patch document.
/// </summary>
public static class JsonPatchDocumentPathGenerator
{
    public static string Generate<TDto, TProperty>(
        Expression<System.Func<TDto, TProperty>> propertyExpression)
        where TDto : class
    {
        var propertyName = GetPropertyName(propertyExpression);
        var path = $"/{propertyName}";

        return path;
    }

    private static string GetPropertyName<TDto, TProperty>(Expression<System.Func<TDto, TProperty>> propertyExpression)
    {
        var memberExpression = GetMemberExpression(propertyExpression);

        return memberExpression.Member.Name;
    }

    private static MemberExpression GetMemberExpression<TDto, TProperty>(
        Expression<System.Func<TDto, TProperty>> expression)
    {
        switch (expression?.Body)
        {
            case MemberExpression expressionBody:
                return expressionBody;
            // A UnaryExpression appears when the selector converts its value, for example boxing
            // an int to object; the member access inside the conversion is unwrapped.
            case UnaryExpression expressionBody:
                return expressionBody.Operand as MemberExpression;
            default:
                // Null expressions and any other body, such as a method call or a constant, end up
                // here.
                throw new System.Data.InvalidExpressionException("Selector can only contain MemberExpressions.");
        }
    }
}
