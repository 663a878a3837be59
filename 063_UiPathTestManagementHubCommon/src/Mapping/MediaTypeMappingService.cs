/*
 * Looks up a MIME type from a file name's extension through the injected ASP.NET Core provider,
 * whose mapping table decides which extensions are known.
 */
using Microsoft.AspNetCore.StaticFiles;

namespace UiPath.TestManagementHub.Common.Mapping
{
    public class MediaTypeMappingService : IMediaTypeMappingService
    {
        private readonly FileExtensionContentTypeProvider _contentTypeProvider;

        public MediaTypeMappingService(FileExtensionContentTypeProvider contentTypeProvider) => _contentTypeProvider = contentTypeProvider;

        /// <summary>
        /// Returns false when the extension is unknown.
        /// </summary>
        public bool TryMap(string fileName, out string mediaType) => _contentTypeProvider.TryGetContentType(fileName, out mediaType);
    }
}
