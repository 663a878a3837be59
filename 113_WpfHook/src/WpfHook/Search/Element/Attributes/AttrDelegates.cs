namespace WpfHook.Search.Element.Attributes
{
    // Attribute readers and writers of a control handler. doFallback true hands the attribute on to
    // the default WPF handler.
    delegate int? GetNumberAttrDelegate(Element e, out bool doFallback);
    delegate string GetStringAttrDelegate(Element e, out bool doFallback);
    delegate bool SetNumberAttrDelegate(Element e, long value, out bool doFallback);
    delegate bool SetStringAttrDelegate(Element e, string value, out bool doFallback);
}
