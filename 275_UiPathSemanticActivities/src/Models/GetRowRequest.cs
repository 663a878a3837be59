/*
 * Asks for one numbered row of a schema matching, along with its mappings.
 */
namespace UiPath.Semantic.Activities.Models;

internal class GetRowRequest
{
    public GetRowRequest(SchemaMatching schemaMatching, int rowNumber, SchemaMatchingElement[] mappings)
    {
        SchemaMatching = schemaMatching;
        RowNumber = rowNumber;
        Mappings = mappings;
    }
    public SchemaMatching SchemaMatching { get; }
    public int RowNumber { get; }
    public SchemaMatchingElement[] Mappings { get; }

    /// <summary>
    /// Builds a copy for another row number; the copy shares the same SchemaMatching and Mappings
    /// references, not copies of them.
    /// </summary>
    public GetRowRequest Clone(int rowNumber)
    {
        return new(this.SchemaMatching, rowNumber, Mappings);
    }
}
