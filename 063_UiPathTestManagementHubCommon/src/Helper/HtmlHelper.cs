using System.Net;
using System.Text;
using HtmlAgilityPack;

namespace UiPath.TestManagementHub.Common.Helper;

/// <summary>
/// Turns an HTML fragment into plain text: tags are dropped, entities decoded, and line and block
/// breaks become new lines.
/// </summary>
public static class HtmlHelper
{
    public static string ConvertToPlainText(string html)
    {
        var document = new HtmlDocument();
        document.LoadHtml(html ?? string.Empty);
        var text = new StringBuilder();
        AppendText(document.DocumentNode, text);
        return text.ToString();
    }

    private static void AppendText(HtmlNode node, StringBuilder text)
    {
        switch (node.NodeType)
        {
            case HtmlNodeType.Comment:
                return;
            case HtmlNodeType.Text:
                text.Append(WebUtility.HtmlDecode(((HtmlTextNode)node).Text));
                return;
        }

        if (node.Name is "script" or "style")
        {
            return;
        }

        if (node.Name == "br")
        {
            text.AppendLine();
            return;
        }

        foreach (var child in node.ChildNodes)
        {
            AppendText(child, text);
        }

        if (node.Name is "p" or "div" or "li" or "tr" or "h1" or "h2" or "h3" or "h4" or "h5" or "h6")
        {
            text.AppendLine();
        }
    }
}
