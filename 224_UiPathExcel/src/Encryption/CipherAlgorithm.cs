/*
 * Lists cipher names. XmlEnum gives each its serialized text, so TDES and TDES_112 are read and
 * written as 3DES and 3DES_112.
 */
using System.Xml.Serialization;

namespace UiPath.Excel.Encryption
{
    public enum CipherAlgorithm
    {
        [XmlEnum("AES")] AES,
        [XmlEnum("RC2")] RC2,
        [XmlEnum("RC4")] RC4,
        [XmlEnum("DES")] DES,
        [XmlEnum("DESX")] DESX,
        [XmlEnum("3DES")] TDES,
        [XmlEnum("3DES_112")] TDES_112
    };
}
