/*
 * Turns objects into a self-describing string and back. The string is "UPTF", then eight hex
 * digits holding the Base64 length, then Base64-encoded JSON from DataContractJsonSerializer. A
 * serializer failure or a failed format check gives null, and exceptions are traced rather than
 * rethrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class Base64SerializationHelper
    {
        private const string Prefix = "UPTF";
        /// <summary>
        /// The four-character prefix plus eight hex length digits gives 12 characters before the
        /// payload.
        /// </summary>
        private static readonly int HeaderLength = Prefix.Length + 8;

        public static string Serialize<T>(T data) where T : class
        {
            if (data == null)
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(typeof(T));
            try
            {
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, data);
                    var result = Convert.ToBase64String(ms.ToArray());
                    // For example, a 16-character Base64 payload gives "UPTF00000010" followed by
                    // the payload.
                    return Prefix + result.Length.ToString("X8") + result;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
            return null;
        }

        public static bool IsValidFormat(string input)
        {
            // Null, blank, wrongly prefixed or too-short input falls through to false.
            if (!string.IsNullOrWhiteSpace(input)
                && input.StartsWith(Prefix)
                && input.Length >= HeaderLength)
            {
                var toDecode = input.Length - HeaderLength;
                if (int.TryParse(input.Substring(Prefix.Length, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var decodeLength))
                {
                    // The declared length must match the characters after the header exactly, so a
                    // truncated or padded string is rejected. For example, 20 characters after a
                    // 12-character header need "00000014".
                    return toDecode == decodeLength;
                }
            }
            return false;
        }

        public static T Deserialize<T>(string input) where T : class, new()
        {
            if (!IsValidFormat(input))
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(typeof(T));
            try
            {
                // Only the payload after the 12-character header is Base64-decoded.
                using (var ms = new MemoryStream(Convert.FromBase64String(input.Substring(HeaderLength, input.Length - HeaderLength))))
                {
                    // If the JSON does not produce a T, the cast gives null rather than throwing.
                    return serializer.ReadObject(ms) as T;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return null;
            }
        }
    }
}
