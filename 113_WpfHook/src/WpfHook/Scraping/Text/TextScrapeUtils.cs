using System.Windows;
using Search.Contracts.Public;

namespace WpfHook.Scraping.Text
{
    static class TextScrapeUtils
    {
        /// <summary>The first of the named string attributes that the element has with a non-empty value.</summary>
        public static string GetText(IElement e, string[] attrNames)
        {
            foreach (var name in attrNames)
                if (e.GetAttributeValue(name, out string value) && !string.IsNullOrEmpty(value))
                    return value;
            return null;
        }

        /// <summary>The text of the data item that the element is bound to (its DataContext).</summary>
        public static string GetTextFromItemBoundData(IElement e)
        {
            var data = (e.Real as FrameworkElement)?.DataContext;
            return new ObjectTextScraper().ScrapeObject(data);
        }
    }
}
