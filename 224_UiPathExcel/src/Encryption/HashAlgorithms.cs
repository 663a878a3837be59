/*
 * Lists hash names with their XmlEnum text. Both the SHA1 and SHA-1 spellings have members, and
 * the RIPEMD members are serialized with a hyphen that an identifier cannot hold.
 */
using System.Xml.Serialization;

namespace UiPath.Excel.Encryption
{
    public enum HashAlgorithms
    {
        [XmlEnum("SHA1")]     SHA1,
        [XmlEnum("SHA-1")]    SHA_1,
        [XmlEnum("SHA256")]   SHA256,
        [XmlEnum("SHA384")]   SHA384,
        [XmlEnum("SHA512")]   SHA512,
        [XmlEnum("MD5")]      MD5,
        [XmlEnum("MD4")]      MD4,
        [XmlEnum("MD2")]      MD2,
        [XmlEnum("RIPEMD-128")] RIPEMD128,
        [XmlEnum("RIPEMD-160")] RIPEMD160,
        [XmlEnum("WHIRLPOOL")]  WHIRLPOOL
    }
}
