/*
 * Try-pattern loaders for a Schema stored in a CSV or JSON file.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IExternalSchemaLoader
    {
        bool TryLoadSchemaFromCsv(string filePath, out Schema schema);

        bool TryLoadSchemaFromJson(string filePath, out Schema schema);
    }
}
