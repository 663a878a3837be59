using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class StreamExtensions
{
    /// <summary>
    /// Reads the stream as UTF-8 text, at most maxSizeInKB kilobytes. A longer stream gives no text
    /// and isStreamTooBig set; reading stops at the first byte past the limit.
    /// </summary>
    public static async Task<(string payload, bool isStreamTooBig)> ToStringAsync(this Stream stream, int maxSizeInKB)
    {
        var limit = (long)maxSizeInKB * 1024;
        using var buffer = new MemoryStream();
        var chunk = new byte[81920];
        int read;
        while ((read = await stream.ReadAsync(chunk)) > 0)
        {
            buffer.Write(chunk, 0, read);
            if (buffer.Length > limit)
            {
                return (null, true);
            }
        }

        return (Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length), false);
    }
}
