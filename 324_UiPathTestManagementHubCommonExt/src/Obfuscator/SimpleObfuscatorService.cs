using System;
using System.Text;

namespace UiPath.TestManagementHub.Common.Extensions.Obfuscator;

/// <summary>
/// Reversible obfuscation of a text: its UTF-8 bytes mixed with a fixed mask and written as Base64.
/// It hides a value from a casual reader only; anyone with this class reads it back.
/// </summary>
public class SimpleObfuscatorService
{
    private static readonly byte[] Mask = Encoding.UTF8.GetBytes("UiPath.TestManagementHub.Obfuscator");

    public string Obfuscate(string value) => Convert.ToBase64String(Apply(Encoding.UTF8.GetBytes(value)));

    public string Deobfuscate(string value) => Encoding.UTF8.GetString(Apply(Convert.FromBase64String(value)));

    private static byte[] Apply(byte[] data)
    {
        var result = new byte[data.Length];
        for (var i = 0; i < data.Length; i++)
        {
            result[i] = (byte)(data[i] ^ Mask[i % Mask.Length]);
        }

        return result;
    }
}
