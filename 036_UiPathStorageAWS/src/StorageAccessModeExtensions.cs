/*
 * Chooses the HTTP verb for an S3 request from the client access mode: read-only access gets GET
 * and each mode that can write gets PUT.
 */
using System;
using Amazon.S3;
using Amazon.S3.Model;

using Client = UiPath.Storage.Client;

namespace UiPath.Storage.AWS
{
    public static class StorageAccessModeExtensions
    {
        public static HttpVerb GetHttpVerb(this Client.StorageAccessMode storageAccessMode)
        {
            switch (storageAccessMode)
            {
                case Client.StorageAccessMode.Read:
                    return HttpVerb.GET;

                // Any mode that can write maps to PUT, whether or not it also reads.
                case Client.StorageAccessMode.ReadWrite:
                    return HttpVerb.PUT;

                case Client.StorageAccessMode.ReadWriteVersions:
                    return HttpVerb.PUT;

                case Client.StorageAccessMode.Write:
                    return HttpVerb.PUT;

                // Any value outside the four handled modes, such as an undefined number cast to
                // the enum, throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException("StorageAccessMode");
            }
        }
    }
}
