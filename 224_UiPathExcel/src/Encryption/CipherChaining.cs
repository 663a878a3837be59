/*
 * Maps CBC and CFB to their ChainingMode serialized names through XmlEnum.
 */
using System.Xml.Serialization;

namespace UiPath.Excel.Encryption
{
    public enum CipherChaining
    {
        [XmlEnum("ChainingModeCBC")] CBC,
        [XmlEnum("ChainingModeCFB")]   CFB
    }
}
