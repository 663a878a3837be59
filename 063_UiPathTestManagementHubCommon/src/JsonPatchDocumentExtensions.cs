/*
 * Answers questions about one DTO property in a JSON Patch document, with the property chosen by a
 * lambda. The lambda is turned into a "/Name" path by JsonPatchDocumentPathGenerator. Operations
 * are matched on that path ignoring case, and the operation's value is converted to the property
 * type through ConversionResultProvider before it is compared or returned.
 */
using System.Linq;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Internal;
using Microsoft.AspNetCore.JsonPatch.Operations;

namespace UiPath.TestManagementHub.Common;

public static class JsonPatchDocumentExtensions
{
    public static bool HasChangesFor<TDto, TProperty>(
        this JsonPatchDocument<TDto> jsonPatchDocument, 
        System.Linq.Expressions.Expression<System.Func<TDto, TProperty>> propertyExpression, 
        TProperty patchValue) 
        where TDto : class
    {
        var path = JsonPatchDocumentPathGenerator.Generate(propertyExpression);

        // True if any operation on the path has a value that converts and equals patchValue;
        // operations whose values fail to convert are skipped rather than treated as errors.
        return jsonPatchDocument.Operations.Any(
            x => string.Equals(x.path, path, System.StringComparison.OrdinalIgnoreCase)
                    && TryConvertToType<TProperty>(x.value, out var deserializedValue)
                    && Equals(deserializedValue, patchValue));
    }

    public static bool TryGetPatchedValue<TDto, TProperty>(
        this JsonPatchDocument<TDto> jsonPatchDocument,
        System.Linq.Expressions.Expression<System.Func<TDto, TProperty>> propertyExpression,
        out TProperty patchedValue)
        where TDto : class
    {
        patchedValue = default;
        var path = JsonPatchDocumentPathGenerator.Generate(propertyExpression);
        // Only the first operation on the path counts; if its value can't be converted, the result
        // is false even when a later operation's value could be.
        var patchedOperation = jsonPatchDocument.Operations.FirstOrDefault(x => string.Equals(x.path, path, System.StringComparison.OrdinalIgnoreCase));
        if (patchedOperation is null)
        {
            return false;
        }

        return TryConvertToType(patchedOperation.value, out patchedValue);
    }

    private static bool TryConvertToType<T>(object patchedValue, out T convertedValue)
    {
        convertedValue = default;
        // On failure, the out value stays default(T).
        var conversionResult = ConversionResultProvider.ConvertTo(patchedValue, typeof(T));
        if (!conversionResult.CanBeConverted)
        {
            return false;
        }

        convertedValue = (T)conversionResult.ConvertedInstance;
        return true;
    }
}
