namespace UiPath.FromPortable.Attributes
{
    /// <summary>
    /// An element attribute: its name and whether it may stand in a selector.
    /// </summary>
    public sealed class AttrInfo
    {
        public AttrInfo(string name, bool isSelectorAttribute)
        {
            Name = name;
            IsSelectorAttribute = isSelectorAttribute;
        }
        public string Name { get; }
        public bool IsSelectorAttribute { get; }
    }

    /// <summary>
    /// The attributes that the WPF hook reads and writes.
    /// </summary>
    public static class Attr
    {
        public static readonly AttrInfo Text = new AttrInfo("text", false);
        public static readonly AttrInfo Content = new AttrInfo("content", false);
        public static readonly AttrInfo Header = new AttrInfo("header", true);
        public static readonly AttrInfo Col = new AttrInfo("col", true);
        public static readonly AttrInfo Row = new AttrInfo("row", true);

        public static readonly AttrInfo[] All = { Text, Content, Header, Col, Row };
    }
}
