/*
 * Certificate locator with store name, store location and thumbprint fields plus file name and
 * password fields, compared by value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Security.Cryptography.X509Certificates;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public class X509CertificateLocation
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public StoreName? StoreName { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public StoreLocation? StoreLocation { get; set; }
        public string ThumbPrint { get; set; }
        public string Filename { get; set; }
        public string FilePassword { get; set; }


        /// <summary>
        /// Equal only when all five properties match; strings compare ordinally, so thumbprints
        /// "AB" and "ab" differ, and two null store names count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is X509CertificateLocation location &&
                   StoreName == location.StoreName &&
                   StoreLocation == location.StoreLocation &&
                   ThumbPrint == location.ThumbPrint &&
                   Filename == location.Filename &&
                   FilePassword == location.FilePassword;
        }

        /// <summary>
        /// Hashes the same five properties that Equals compares, so equal locations hash alike; add
        /// any new field to both.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(StoreName, StoreLocation, ThumbPrint, Filename, FilePassword);
        }
    }
}
