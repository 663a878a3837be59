/*
 * Builds a Schema from one base64 image and its Size; cancellable.
 */
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IGoogleCloudService
    {
        Task<Schema> GetSchemaAsync(string imageBase64, Size imageSize, CancellationToken token);
    }
}
