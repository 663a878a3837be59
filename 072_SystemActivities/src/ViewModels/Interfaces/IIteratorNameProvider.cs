/*
 * Derives an iterator name from expression text; GetDefaultIteratorName is obsolete in favour of
 * GetIteratorNameFromAttribute.
 */
namespace System.Activities.ViewModels.Interfaces
{
    public interface IIteratorNameProvider
    {
        [Obsolete("Use GetIteratorNameFromAttribute")]
        string GetDefaultIteratorName(string expressionText);

        string GetIteratorNameFromAttribute(string expressionText);
    }
}
