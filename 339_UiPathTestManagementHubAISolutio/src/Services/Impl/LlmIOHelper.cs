using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.AISolutions.Services.Impl;

/// <summary>
/// Reading a model's reply and the documents sent to it: the JSON objects inside a reply that may
/// wrap them in prose or code fences, and the plain text of a requirement's attachment.
/// </summary>
public static class LlmIOHelper
{
    /// <summary>
    /// Every top-level JSON object in the text, in order; an array contributes its objects. Text
    /// between them, and brackets that do not close into valid JSON, are skipped.
    /// </summary>
    public static List<JObject> ExtractJson(this string text)
    {
        var result = new List<JObject>();
        if (string.IsNullOrEmpty(text))
        {
            return result;
        }

        for (var start = 0; start < text.Length; start++)
        {
            if (text[start] != '{' && text[start] != '[')
            {
                continue;
            }

            var end = FindClosingBracket(text, start);
            if (end < 0)
            {
                continue;
            }

            JToken token;
            try
            {
                token = JToken.Parse(text.Substring(start, end - start + 1));
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                continue;
            }

            if (token is JObject jObject)
            {
                result.Add(jObject);
            }
            else
            {
                result.AddRange(token.Children<JObject>());
            }

            start = end;
        }

        return result;
    }

    /// <summary>
    /// The text of a .txt file, or the paragraphs of a Word (Open XML) document, one per line.
    /// </summary>
    public static string GetDocEmbedding(this Stream stream, string fileExtension)
    {
        if (string.Equals(fileExtension, ".txt", StringComparison.OrdinalIgnoreCase))
        {
            using var reader = new StreamReader(stream, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
        var documentEntry = archive.GetEntry("word/document.xml")
            ?? throw new InvalidDataException($"The {fileExtension} attachment is not a Word document.");
        using var documentStream = documentEntry.Open();
        XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        var paragraphs = XDocument.Load(documentStream).Descendants(w + "p")
            .Select(paragraph => string.Concat(paragraph.Descendants(w + "t").Select(textRun => textRun.Value)));
        return string.Join(Environment.NewLine, paragraphs);
    }

    private static int FindClosingBracket(string text, int start)
    {
        var depth = 0;
        var inString = false;
        for (var i = start; i < text.Length; i++)
        {
            var c = text[i];
            if (inString)
            {
                if (c == '\\')
                {
                    i++;
                }
                else if (c == '"')
                {
                    inString = false;
                }
            }
            else if (c == '"')
            {
                inString = true;
            }
            else if (c == '{' || c == '[')
            {
                depth++;
            }
            else if ((c == '}' || c == ']') && --depth == 0)
            {
                return i;
            }
        }

        return -1;
    }
}
