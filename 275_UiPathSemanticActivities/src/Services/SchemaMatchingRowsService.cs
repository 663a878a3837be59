using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// The mappings of one source row: a mapping from a table column takes the cell of that column in the row (a
/// negative row number reads the first row), a mapping from a plain element keeps it. A mapping whose column has
/// no cell in the row is left out.
/// </summary>
internal class SchemaMatchingRowsService : ISchemaMatchingRowsService
{
    public Task<SchemaMatchingElement[]> GetRowAsync(GetRowRequest request, CancellationToken token)
    {
        var sourceSchema = request.SchemaMatching?.SourceSchema;
        var rowNumber = Math.Max(0, request.RowNumber);
        var row = new List<SchemaMatchingElement>();
        foreach (var mapping in request.Mappings ?? Array.Empty<SchemaMatchingElement>())
        {
            var sourceElement = mapping.SourceElement;
            if (sourceSchema != null && sourceElement?.GetTableIdentifier() != null)
            {
                var column = sourceSchema.GetColumnElements(SchemaColumnDefinition.From(sourceElement));
                sourceElement = rowNumber < column.Length ? column[rowNumber] : null;
            }

            if (sourceElement == null)
            {
                continue;
            }

            row.Add(new SchemaMatchingElement { SourceElement = sourceElement, TargetElement = mapping.TargetElement, Score = mapping.Score });
        }

        return Task.FromResult(row.ToArray());
    }
}
