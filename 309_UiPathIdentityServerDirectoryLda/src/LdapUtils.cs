/*
 * Static helpers for Active Directory data. They turn a binary SID into its S-1-… text form and
 * join the DC= parts of a DN into a DNS domain. They split "domain\name" and "name@domain"
 * identifiers. They walk a binary forest-trust blob to list domains, and read names stored as
 * length-prefixed labels with pointer compression. Each parser moves through its byte array with a
 * running offset, so every read depends on the lengths consumed before it.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;

namespace UiPath.IdentityServer.Directory.LdapAD
{

    /// <summary>
    /// Various methods for LDAP functionality
    /// </summary>
    public static class LdapUtils
    {
        /// <summary>
        /// Converts SID from byte[] to string
        /// </summary>
        public static string ConvertSidToStringSid(this byte[] sid, bool getSidAuthority = false)
        {
            // A SID needs at least its revision byte, which must be 1.
            if (sid == null || sid.Length == 0)
            {
                throw new ArgumentException("Invalid sid array");
            }
            if (sid[0] != 0x01)
            {
                throw new ArgumentException("SID revision must be 1");
            }
            // Byte 1 is the sub-authority count, and it controls how many 4-byte groups are read
            // starting at offset 8.
            int subAuthorityCount = sid[1];
            StringBuilder strSid = new StringBuilder("S-1-");
            int offSet = 1;
            long authority = 0;

            offSet = 2;
            var authorityOctetCnt = 6;
            // The authority is six bytes in big-endian order at offsets 2 to 7; bytes 00 00 00 00
            // 00 05 give 5.
            for (var i = 0; i < authorityOctetCnt; i++)
            {
                authority |= (long)(sid[offSet + i] & 0xFF) << ((authorityOctetCnt - 1 - i) * 8);
            }
            // Values below 2^32 are written in decimal; larger ones in uppercase hex with a 0x
            // prefix.
            if (authority < Math.Pow(2, 32))
            {
                strSid.Append(Convert.ToString(authority));
            }
            else
            {
                strSid.Append("0x" + Convert.ToString(authority, 16).ToUpper());
            }

            offSet = 8;
            var subAuthorityLen = 4;


            // With getSidAuthority set, the last sub-authority is left out; S-1-5-32-544 becomes
            // S-1-5-32.
            if (getSidAuthority)
            {
                subAuthorityCount--;
            }

            for (var i = 0; i < subAuthorityCount; i++)
            {
                long currentSubAuthority = 0;
                // Each sub-authority is little-endian; bytes 20 02 00 00 give 0x220 = 544.
                for (var j = 0; j < subAuthorityLen; ++j)
                {
                    currentSubAuthority |= (long)(sid[offSet + j] & 0xFF) << (8 * j);
                }
                strSid.Append("-").Append(currentSubAuthority);
                offSet += subAuthorityLen;
            }

            return strSid.ToString();
        }

        /// <summary>
        /// Retrieves Domain Name from the LDAP DN properties
        /// </summary>
        public static string GetDomainFromDN(this string dn)
        {
            // Keeps only the parts starting with "dc=" in any case and joins their values with
            // dots; "CN=Bob,OU=Sales,DC=example,DC=org" gives "example.org".
            if (string.IsNullOrEmpty(dn))
            {
                throw new ArgumentException($"Dn is null or empty.");
            }
            var parts = dn.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder dns = new StringBuilder();
            foreach (var part in parts)
            {
                if (part.Trim().ToLowerInvariant().StartsWith("dc="))
                {
                    dns.Append(part.Trim()[3..]);
                    dns.Append(".");
                }
            }
            // No DC part means nothing was appended, and the result is "" instead of a lone dot.
            if (dns.Length < 2)
            {
                return "";
            }

            return dns.ToString().Remove(dns.Length - 1, 1);
        }

        /// <summary>
        /// The third value is always the input unchanged. "dom\bob" gives ("dom","bob"); "bob@dom"
        /// gives ("dom","bob"), since the order is swapped for '@'. More than one separator gives
        /// empty domain and name, and a bare "bob" gives ("","bob"). A backslash is checked before
        /// '@'.
        /// </summary>
        public static (string domain, string sid, string samAccount) GetDomainSidSamAccount(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return ("", "", identifier);
            }

            if (identifier.Contains("\\"))
            {
                var result = identifier.Split("\\", StringSplitOptions.None);
                if (result.Length > 2)
                {
                    return ("", "", identifier);
                }
                return (result[0], result[1], identifier);
            }
            else if (identifier.Contains("@"))
            {
                var result = identifier.Split("@", StringSplitOptions.None);
                if (result.Length > 2)
                {
                    return ("", "", identifier);
                }

                return (result[1], result[0], identifier);
            }
            else
            {
                return ("", identifier, identifier);
            }
        }

        /// <summary>
        /// Same backslash rule as GetDomainSidSamAccount, without the '@' form and without echoing
        /// the input.
        /// </summary>
        public static (string domain, string sid) GetDomainSidSamAccountBackSlash(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return ("", "");
            }

            if (identifier.Contains("\\"))
            {
                var result = identifier.Split("\\", StringSplitOptions.None);
                if (result.Length > 2)
                {
                    return ("", "");
                }
                return (result[0], result[1]);
            }
            else
            {
                return ("", identifier);
            }
        }

        /// <summary>
        /// Plain enum values 0, 1 and 2, compared directly with the record-type byte.
        /// </summary>
        public enum FOREST_TRUST_RECORD_TYPE
        {
            ForestTrustTopLevelName,
            ForestTrustTopLevelNameEx,
            ForestTrustDomainInfo
        }

        private static byte[] ExtractBinary(byte[] buffer, uint index, uint size)
        {
            byte[] temp = new byte[size];
            Array.Copy(buffer, index, temp, 0, size);
            return temp;
        }

        /// <summary>
        /// Copies size bytes from index and decodes them as UTF-8.
        /// </summary>
        private static string ExtractString(byte[] buffer, uint index, uint size)
        {
            byte[] tempBuffer = ExtractBinary(buffer, index, size);
            var res = System.Text.Encoding.UTF8.GetString(tempBuffer);
            return res;
        }

        /// <summary>
        /// Returns an empty list unless the first byte is 0x01. The record count is read from the
        /// byte at offset 4, and records start at offset 8.
        /// </summary>
        public static IEnumerable<(string dnsName, string netBiosName)> GetDomainsInTrustedForest(byte[] inputBuffer)
        {
            var domains = new List<(string dnsName, string netBiosName)>();
            uint index = 0;
            if (inputBuffer[index] != 0x01)
            {
                return domains;
            }
            index += 4;
            uint recordDnsLen = inputBuffer[index];
            index += 4;
            for (var i = 0; i < recordDnsLen; ++i)
            {
                // The code moves past four bytes, reads enabled from the next byte, moves past
                // twelve more and then reads the one-byte record type.
                index += 4;
                uint enabled = inputBuffer[index];
                index += 4;
                index += 8;
                byte recordType = inputBuffer[index];
                index++;
                if (recordType == (int)FOREST_TRUST_RECORD_TYPE.ForestTrustTopLevelName ||
                    recordType == (int)FOREST_TRUST_RECORD_TYPE.ForestTrustTopLevelNameEx)
                {
                    // Both top-level name types store a length then that many bytes; the code only
                    // skips them.
                    uint size = inputBuffer[index];
                    index += 4;
                    index += size;
                }
                else
                {
                    uint size = inputBuffer[index];
                    index += 4;
                    index += size;
                    // For a domain-info record the code skips one length-prefixed field, then
                    // reads a DNS name and a NetBIOS name, each as a length followed by that many
                    // bytes.
                    if (recordType == (int)FOREST_TRUST_RECORD_TYPE.ForestTrustDomainInfo)
                    {
                        size = inputBuffer[index];
                        index += 4;
                        var dnsName = ExtractString(inputBuffer, index, size);
                        index += size;
                        size = inputBuffer[index];
                        index += 4;
                        var netbiosName = ExtractString(inputBuffer, index, size);
                        index += size;

                        // Only records whose enabled byte is 0x00 are added, with both names
                        // lowercased.
                        if (enabled == 0x00)
                        {
                            domains.Add((dnsName.ToLowerInvariant(), netbiosName.ToLowerInvariant()));
                        }
                    }
                }
            }
            return domains;
        }

        public static (string dnsName, string domainName) ReadBuffer(byte[] buf)
        {
            byte[] buffer = buf;
            // Reading starts at offset 24, and the first seven names are read only to move current
            // forward. The eighth name is the DNS name.
            int current = 24;
            string dnsName = "";
            string netbiosName = "";
            try
            {
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                DecompressName(buffer, ref current);
                dnsName = DecompressName(buffer, ref current);
            }
            catch (System.Exception)
            {
                // If a read fails before the eighth name is done, both values come back as "".
                return (dnsName, netbiosName);

            }

            try
            {
                // A failure reading the ninth name still returns the DNS name, with "" as the
                // second value.
                netbiosName = DecompressName(buffer, ref current);
            }
            catch (System.Exception)
            {
            }
            return (dnsName, netbiosName);
        }

        /// <summary>
        /// Reads one name made of labels, each a length byte followed by that many ASCII bytes and
        /// joined with dots; [3,'a','b','c',2,'i','o',0] gives "abc.io". On return, current is past
        /// the name.
        /// </summary>
        private static string DecompressName(byte[] buffer, ref int current)
        {
            int next = 0;
            int jumps = 0;
            bool first = true;

            var result = new StringBuilder();

            while (current < buffer.Length)
            {
                int labelSize = buffer[current];

                // check for stop
                if (labelSize == 0)
                {
                    // After a pointer jump, next holds the position just past the first two-byte
                    // pointer, so the caller continues reading from there, not from the jumped-to
                    // data.
                    if (next != 0)
                        current = next;
                    else
                        current = current + 1;

                    return result.ToString();
                }

                // check for compression
                if ((labelSize & 0xC0) != 0)
                {
                    current++;

                    // Only the first pointer sets the resume point; pointers reached after jumping
                    // do not move it.
                    if (next == 0)
                        next = current + 1;

                    labelSize = buffer[current];
                    // The jump count is capped at the buffer length, so a loop of pointers throws
                    // instead of running forever.
                    if (labelSize > buffer.Length || ++jumps > buffer.Length)
                    {
                        throw new InvalidOperationException("Label size is not correct.");
                    }

                    current = labelSize;
                }
                else
                {
                    // A label that would reach or pass the end of the buffer throws, so a name
                    // cannot be read past the buffer.
                    if (current + labelSize >= buffer.Length)
                    {
                        throw new InvalidOperationException("Label size is not correct.");
                    }

                    if (first)
                        first = false;
                    else
                        result.Append('.');

                    current++;

                    result.Append(Encoding.ASCII.GetString(SubArray<byte>(buffer, current, labelSize)));

                    current = current + labelSize;
                }
            }

            // Running off the end of the buffer without a zero byte returns "" and leaves current
            // at or past the end.
            return "";
        }

        /// <summary>
        /// Copies length elements from startIndex into a new array.
        /// </summary>
        private static T[] SubArray<T>(T[] array, int startIndex, int length)
        {
            T[] destinationArray = new T[length];
            Array.Copy(array, startIndex, destinationArray, 0, length);
            return destinationArray;
        }
    }
}
