/*
 * Declares mapping between enum expression text and literals; parsing returns a nullable int.
 */
namespace UiPath.Shared.Activities.Design.Services.Interfaces
{
    public interface IEnumService
    {
        int? ParseExpression(Type enumType, string expressionText);

        string GetExpressionTextFromLiteral(Type enumType, object literal);
    }
}
