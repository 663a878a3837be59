using System;
using System.Net.Http;
using UiPath.Storage.Client;

namespace UiPath.Storage.Azure
{
    /// <summary>
    /// Class for extension methods for the StorageAccessMode.
    /// </summary>
    public static class StorageAccessModeExtensions
    {
        /// <summary>
        /// Gets the http method.
        /// </summary>
        /// <param name="storageAccessMode">The storage access mode.</param>
        /// <returns></returns>
        public static HttpMethod GetHttpVerb(this StorageAccessMode storageAccessMode)
        {
            // Modes that can write use PUT and modes that only read use GET; ReadWrite uses GET
            // here, which matches its read-and-list SAS permissions.
            switch (storageAccessMode)
            {
                case StorageAccessMode.Read:
                    return HttpMethod.Get;
                case StorageAccessMode.Write:
                    return HttpMethod.Put;
                case StorageAccessMode.ReadWrite:
                    return HttpMethod.Get;
                case StorageAccessMode.Append:
                    return HttpMethod.Put;
            }

            // Any mode not listed above, including values added to the enum later, throws instead
            // of falling back to a verb.
            throw new ArgumentOutOfRangeException(nameof(StorageAccessMode));
        }
    }
}
