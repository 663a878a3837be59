/*
 * Maps a detect-schema request to an ISchemaDetectionOperation through a single factory method.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaDetectionOperationFactory
    {
        ISchemaDetectionOperation CreateOperation(IDetectSchemaRequest request);
    }
}
